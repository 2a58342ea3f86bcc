namespace Soltenor.Presentation.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CustomIgnores {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CustomIgnores() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltenor.Presentation.Resources.CustomIgnores", typeof(CustomIgnores).Assembly);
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
        ///   Looks up a localized string similar to After highlighting description.
        /// </summary>
        public static string AfterHighlightingDescription {
            get {
                return ResourceManager.GetString("AfterHighlightingDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Before highlighting description.
        /// </summary>
        public static string BeforeHighlightingDescription {
            get {
                return ResourceManager.GetString("BeforeHighlightingDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ignore highlighting description.
        /// </summary>
        public static string IgnoreHighlightingDescription {
            get {
                return ResourceManager.GetString("IgnoreHighlightingDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ignore mode mark as no error.
        /// </summary>
        public static string IgnoreModeMarkAsNoError {
            get {
                return ResourceManager.GetString("IgnoreModeMarkAsNoError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ignore mode remove.
        /// </summary>
        public static string IgnoreModeRemove {
            get {
                return ResourceManager.GetString("IgnoreModeRemove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inside highlighting description.
        /// </summary>
        public static string InsideHighlightingDescription {
            get {
                return ResourceManager.GetString("InsideHighlightingDescription", resourceCulture);
            }
        }
    }
}
