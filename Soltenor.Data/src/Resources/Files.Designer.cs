namespace Soltenor.Data.Resources {
    /// <summary>
    ///   A strongly-typed resource class for the file format descriptions.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Files {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Files() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Soltenor.Data.Resources.Files", typeof(Files).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bilingual Word documents.
        /// </summary>
        public static string MsWordFormatDescription {
            get { return ResourceManager.GetString("MsWordFormatDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Studio projects.
        /// </summary>
        public static string SdlprojFormatDescription {
            get { return ResourceManager.GetString("SdlprojFormatDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bilingual text files.
        /// </summary>
        public static string TextFileDescription {
            get { return ResourceManager.GetString("TextFileDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to (bilingual) Excel files.
        /// </summary>
        public static string XlsFormatDescription {
            get { return ResourceManager.GetString("XlsFormatDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to XLZ packages.
        /// </summary>
        public static string XlzFormatDescription {
            get { return ResourceManager.GetString("XlzFormatDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to XLIFF files.
        /// </summary>
        public static string XliffFormatDescription {
            get { return ResourceManager.GetString("XliffFormatDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to TagEditor TTX files.
        /// </summary>
        public static string TtxFormatDescription {
            get { return ResourceManager.GetString("TtxFormatDescription", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wordfast TXML files.
        /// </summary>
        public static string TxmlFormatDescription {
            get { return ResourceManager.GetString("TxmlFormatDescription", resourceCulture); }
        }
    }
}
