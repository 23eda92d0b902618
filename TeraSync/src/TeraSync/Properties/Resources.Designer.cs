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
                return (Bitmap) ResourceManager.GetObject("AddHS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap AddTableHS
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("AddTableHS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DeleteFolderHS
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("DeleteFolderHS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap DeleteHS
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("DeleteHS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap EditTableHS
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("EditTableHS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap NewFolderHS
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("NewFolderHS", resourceCulture);
            }
        }

        internal static System.Drawing.Bitmap refresh
        {
            get
            {
                return (Bitmap) ResourceManager.GetObject("refresh", resourceCulture);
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
