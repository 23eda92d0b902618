// Stand-in for the COM runtime (class registration and activation by CLSID), which Mono lacks.
// A service registers a class by its CLSID; other processes on this machine reach it by that CLSID
// over a .NET remoting IPC channel. Calls go by method name; enums cross as their integer values,
// out and ref parameters come back to the caller.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ComRuntime
{
    /// <summary>The one object of a registered class, reached from other processes.</summary>
    public class ComHost : MarshalByRefObject
    {
        private readonly object target;

        public ComHost(object target)
        {
            this.target = target;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Calls the method; returns the return value followed by every argument after the call.</summary>
        public object[] Invoke(string name, object[] args)
        {
            MethodInfo method = Array.Find(target.GetType().GetMethods(),
                m => m.Name == name && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                throw new MissingMethodException(target.GetType().FullName, name);
            }
            ParameterInfo[] parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = ComActivator.FromWire(args[i], parameters[i].ParameterType);
            }
            object ret;
            try
            {
                ret = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            object[] result = new object[args.Length + 1];
            result[0] = ComActivator.ToWire(ret);
            for (int i = 0; i < args.Length; i++)
            {
                result[i + 1] = ComActivator.ToWire(args[i]);
            }
            return result;
        }
    }

    /// <summary>Server side: takes the place of System.Runtime.InteropServices.RegistrationServices.</summary>
    public class RegistrationServices
    {
        private static readonly Dictionary<int, IChannel> channels = new Dictionary<int, IChannel>();
        private static int lastCookie;

        /// <summary>
        /// The class context and connection flags are ignored. A single instance, made here at
        /// registration, serves every client, while COM registration hands each activation a new
        /// object from a class factory when multiple use is allowed.
        /// </summary>
        public int RegisterTypeForComClients(Type type, RegistrationClassContext classContext, RegistrationConnectionType flags)
        {
            IpcServerChannel channel = new IpcServerChannel(ComActivator.PortName(type.GUID), ComActivator.PortName(type.GUID));
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(new ComHost(Activator.CreateInstance(type)), ComActivator.ObjectUri);
            lock (channels)
            {
                channels[++lastCookie] = channel;
                return lastCookie;
            }
        }

        public void UnregisterTypeForComClients(int cookie)
        {
            lock (channels)
            {
                IChannel channel;
                if (channels.TryGetValue(cookie, out channel))
                {
                    ((IpcServerChannel)channel).StopListening(null);
                    ChannelServices.UnregisterChannel(channel);
                    channels.Remove(cookie);
                }
            }
        }
    }

    /// <summary>Client side: activates a registered class by its CLSID.</summary>
    public static class ComActivator
    {
        internal const string ObjectUri = "ComObject";
        private static bool clientChannel;

        internal static string PortName(Guid clsid)
        {
            return "WSUtilCom-" + clsid.ToString("D").ToUpperInvariant();
        }

        /// <summary>
        /// This reaches only a class already registered by a running process, and nothing is
        /// started for an unregistered CLSID. Activator.GetObject does not connect, so a missing
        /// server shows up only when the first call fails, not at creation as with COM activation.
        /// </summary>
        public static T CreateInstance<T>(Guid clsid)
        {
            lock (typeof(ComActivator))
            {
                if (!clientChannel)
                {
                    ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                    clientChannel = true;
                }
            }
            ComHost host = (ComHost)Activator.GetObject(typeof(ComHost), "ipc://" + PortName(clsid) + "/" + ObjectUri);
            return (T)new ClientProxy(typeof(T), host).GetTransparentProxy();
        }

        internal static object ToWire(object value)
        {
            return value != null && value.GetType().IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
        }

        internal static object FromWire(object value, Type type)
        {
            Type plain = type.IsByRef ? type.GetElementType() : type;
            return value != null && plain.IsEnum ? Enum.ToObject(plain, value) : value;
        }

        private class ClientProxy : RealProxy
        {
            private readonly ComHost host;

            public ClientProxy(Type type, ComHost host) : base(type)
            {
                this.host = host;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                MethodInfo method = (MethodInfo)call.MethodBase;
                if (method.DeclaringType == typeof(object) || method.DeclaringType == typeof(IDisposable))
                {
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                try
                {
                    object[] args = new object[call.ArgCount];
                    for (int i = 0; i < args.Length; i++)
                    {
                        args[i] = ToWire(call.Args[i]);
                    }
                    object[] result = host.Invoke(method.Name, args);
                    ParameterInfo[] parameters = method.GetParameters();
                    object[] outArgs = new object[args.Length];
                    for (int i = 0; i < args.Length; i++)
                    {
                        outArgs[i] = FromWire(result[i + 1], parameters[i].ParameterType);
                    }
                    return new ReturnMessage(FromWire(result[0], method.ReturnType), outArgs, outArgs.Length, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }
    }
}
