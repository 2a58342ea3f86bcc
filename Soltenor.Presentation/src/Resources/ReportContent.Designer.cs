namespace Soltenor.Presentation.Resources {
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
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltenor.Presentation.Resources.ReportContent", typeof(ReportContent).Assembly);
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
        ///   Looks up a localized string similar to Description.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Misspelled word column title.
        /// </summary>
        public static string MisspelledWordColumnTitle {
            get {
                return ResourceManager.GetString("MisspelledWordColumnTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No dictionary available informer text.
        /// </summary>
        public static string NoDictionaryAvailableInformerText {
            get {
                return ResourceManager.GetString("NoDictionaryAvailableInformerText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No spelling errors informer text.
        /// </summary>
        public static string NoSpellingErrorsInformerText {
            get {
                return ResourceManager.GetString("NoSpellingErrorsInformerText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report.
        /// </summary>
        public static string Report {
            get {
                return ResourceManager.GetString("Report", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report tab header.
        /// </summary>
        public static string ReportTabHeader {
            get {
                return ResourceManager.GetString("ReportTabHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search replace.
        /// </summary>
        public static string SearchReplace {
            get {
                return ResourceManager.GetString("SearchReplace", resourceCulture);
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

        /// <summary>
        ///   Looks up a localized string similar to TerminologyReportGrid (the name of the report grid that Expand all and Collapse all address).
        /// </summary>
        public static string TerminologyReportGrid {
            get {
                return ResourceManager.GetString("TerminologyReportGrid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Terminology report tab header.
        /// </summary>
        public static string TerminologyReportTabHeader {
            get {
                return ResourceManager.GetString("TerminologyReportTabHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Terms import failed.
        /// </summary>
        public static string TermsImportFailed {
            get {
                return ResourceManager.GetString("TermsImportFailed", resourceCulture);
            }
        }
    }
}
