namespace Pelmemex.C1.ProtocolGen.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The program's own strings and images (src/Properties/Resources.resx); the images are blank
    // placeholders.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelmemex.C1.ProtocolGen.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static System.Drawing.Bitmap AppHeader2 {
            get {
                object obj = ResourceManager.GetObject("AppHeader2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap C1_Script_Builder_64 {
            get {
                object obj = ResourceManager.GetObject("C1_Script_Builder_64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string FileNameExtension {
            get {
                return ResourceManager.GetString("FileNameExtension", resourceCulture);
            }
        }
        
        internal static string FileNameFilter {
            get {
                return ResourceManager.GetString("FileNameFilter", resourceCulture);
            }
        }
        
        internal static string FileNameTemplateFilter {
            get {
                return ResourceManager.GetString("FileNameTemplateFilter", resourceCulture);
            }
        }
        
        internal static string PublicationDomainGroup {
            get {
                return ResourceManager.GetString("PublicationDomainGroup", resourceCulture);
            }
        }
        
        internal static string PublicationDomainGroupDev {
            get {
                return ResourceManager.GetString("PublicationDomainGroupDev", resourceCulture);
            }
        }
        
        internal static string UserGuideURL {
            get {
                return ResourceManager.GetString("UserGuideURL", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap check_mark_3_16blue {
            get {
                object obj = ResourceManager.GetObject("check_mark_3_16blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap document_32 {
            get {
                object obj = ResourceManager.GetObject("document_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap error_16_blue {
            get {
                object obj = ResourceManager.GetObject("error_16_blue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap gear_32 {
            get {
                object obj = ResourceManager.GetObject("gear_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap info_16 {
            get {
                object obj = ResourceManager.GetObject("info_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap pencil_32 {
            get {
                object obj = ResourceManager.GetObject("pencil_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
