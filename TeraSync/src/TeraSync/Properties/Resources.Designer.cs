namespace TeraSync.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0"), CompilerGenerated, DebuggerNonUserCode]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static System.Drawing.Bitmap AddHS
        {
            get
            {
                object obj2 = ResourceManager.GetObject("AddHS", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        internal static System.Drawing.Bitmap AddTableHS
        {
            get
            {
                object obj2 = ResourceManager.GetObject("AddTableHS", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        internal static System.Drawing.Bitmap DeleteFolderHS
        {
            get
            {
                object obj2 = ResourceManager.GetObject("DeleteFolderHS", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        internal static System.Drawing.Bitmap DeleteHS
        {
            get
            {
                object obj2 = ResourceManager.GetObject("DeleteHS", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        internal static System.Drawing.Bitmap EditTableHS
        {
            get
            {
                object obj2 = ResourceManager.GetObject("EditTableHS", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        internal static System.Drawing.Bitmap NewFolderHS
        {
            get
            {
                object obj2 = ResourceManager.GetObject("NewFolderHS", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        internal static System.Drawing.Bitmap refresh
        {
            get
            {
                object obj2 = ResourceManager.GetObject("refresh", resourceCulture);
                return (Bitmap) obj2;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager manager = new global::System.Resources.ResourceManager("TeraSync.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }
    }
}
