namespace RAIDBuilder.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RAIDBuilder.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap raid_1 {
            get {
                object obj = ResourceManager.GetObject("raid_1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_5_3 {
            get {
                object obj = ResourceManager.GetObject("raid_5_3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_5_4 {
            get {
                object obj = ResourceManager.GetObject("raid_5_4", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_5_5 {
            get {
                object obj = ResourceManager.GetObject("raid_5_5", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_5_6 {
            get {
                object obj = ResourceManager.GetObject("raid_5_6", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap span_2disk {
            get {
                object obj = ResourceManager.GetObject("span_2disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap span_3disk {
            get {
                object obj = ResourceManager.GetObject("span_3disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap span_4disk {
            get {
                object obj = ResourceManager.GetObject("span_4disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap span_5disk {
            get {
                object obj = ResourceManager.GetObject("span_5disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap span_6disk {
            get {
                object obj = ResourceManager.GetObject("span_6disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_0_2disk {
            get {
                object obj = ResourceManager.GetObject("raid_0_2disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_0_3disk {
            get {
                object obj = ResourceManager.GetObject("raid_0_3disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_0_4disk {
            get {
                object obj = ResourceManager.GetObject("raid_0_4disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_0_5disk {
            get {
                object obj = ResourceManager.GetObject("raid_0_5disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap raid_0_6disk {
            get {
                object obj = ResourceManager.GetObject("raid_0_6disk", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
