namespace Soltenor.Presentation.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Options {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Options() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltenor.Presentation.Resources.Options", typeof(Options).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 5 minutes.
        /// </summary>
        public static string FiveMinutesInterval {
            get {
                return ResourceManager.GetString("FiveMinutesInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 1 hour.
        /// </summary>
        public static string OneHourInterval {
            get {
                return ResourceManager.GetString("OneHourInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 10 minutes.
        /// </summary>
        public static string TenMinutesInterval {
            get {
                return ResourceManager.GetString("TenMinutesInterval", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 30 minutes.
        /// </summary>
        public static string ThirtyMinutesInterval {
            get {
                return ResourceManager.GetString("ThirtyMinutesInterval", resourceCulture);
            }
        }
    }
}
