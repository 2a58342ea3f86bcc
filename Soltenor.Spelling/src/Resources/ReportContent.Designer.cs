namespace Soltenor.Spelling.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ReportContent {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ReportContent() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltenor.Spelling.Resources.ReportContent", typeof(ReportContent).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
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
        ///   Looks up a localized string similar to Misspelled word.
        /// </summary>
        public static string MisspelledWordColumnTitle {
            get {
                return ResourceManager.GetString("MisspelledWordColumnTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No spelling dictionary is available for the target languages.
        /// </summary>
        public static string NoDictionaryAvailableInformerText {
            get {
                return ResourceManager.GetString("NoDictionaryAvailableInformerText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No spelling errors found.
        /// </summary>
        public static string NoSpellingErrorsInformerText {
            get {
                return ResourceManager.GetString("NoSpellingErrorsInformerText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spelling.
        /// </summary>
        public static string ReportTabHeader {
            get {
                return ResourceManager.GetString("ReportTabHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SpellingReportGrid (the name of the report grid that Expand all and Collapse all address).
        /// </summary>
        public static string SpellingReportGrid {
            get {
                return ResourceManager.GetString("SpellingReportGrid", resourceCulture);
            }
        }
    }
}
