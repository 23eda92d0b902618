// Stand-in for WMI (System.Management), which throws NotImplementedException under Mono.
// Answers the classes and properties the programs query, from this machine (/etc/os-release,
// /proc) and from the device stand-in's state in <ProgramFiles(x86)>\ExampleVendor\WSUtil\device.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public enum ManagementStatus
    {
        NoError = 0,
        Failed = -2147217407,
        InvalidClass = -2147217392,
        ShuttingDown = -2147217357,
    }

    public class ManagementException : SystemException
    {
        private readonly ManagementStatus errorCode;

        public ManagementException(ManagementStatus errorCode, string message) : base(message)
        {
            this.errorCode = errorCode;
        }

        public ManagementStatus ErrorCode { get { return errorCode; } }
    }

    /// <summary>One instance: its properties by name.</summary>
    public class ManagementObject : IDisposable
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>null for a property the instance does not carry, as WMI gives for an unset one.</summary>
        public object this[string propertyName]
        {
            get
            {
                object value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A WMI class of root\cimv2 by name; GetInstances reads the state anew each call.</summary>
    public class ManagementClass : IDisposable
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            Func<List<Dictionary<string, object>>> provider;
            if (!Providers.Classes.TryGetValue(path, out provider))
            {
                throw new ManagementException(ManagementStatus.InvalidClass, "Invalid class " + path);
            }
            return new ManagementObjectCollection(provider().ConvertAll(p => new ManagementObject(p)));
        }

        public void Dispose()
        {
        }
    }
}
