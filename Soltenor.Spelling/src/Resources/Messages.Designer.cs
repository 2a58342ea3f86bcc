namespace Soltenor.Spelling.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltenor.Spelling.Resources.Messages", typeof(Messages).Assembly);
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
        ///   Looks up a localized string similar to The {0} dictionary for {1} could not be downloaded. Check the Internet connection and run the check again..
        /// </summary>
        public static string DictionaryCannotBeDownloadedDetails {
            get {
                return ResourceManager.GetString("DictionaryCannotBeDownloadedDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} dictionary for {1} cannot be downloaded.
        /// </summary>
        public static string DictionaryCannotBeDownloadedMessage {
            get {
                return ResourceManager.GetString("DictionaryCannotBeDownloadedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} dictionary files for {1} could not be read. Remove them so that the dictionary is downloaded again..
        /// </summary>
        public static string DictionaryCorruptedDetails {
            get {
                return ResourceManager.GetString("DictionaryCorruptedDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} dictionary for {1} is corrupted.
        /// </summary>
        public static string DictionaryCorruptedMessage {
            get {
                return ResourceManager.GetString("DictionaryCorruptedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Downloading the spelling dictionary for {0}....
        /// </summary>
        public static string DownloadingDictionary {
            get {
                return ResourceManager.GetString("DownloadingDictionary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The list of supported languages could not be obtained..
        /// </summary>
        public static string GetLanguagesError {
            get {
                return ResourceManager.GetString("GetLanguagesError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hunspell.
        /// </summary>
        public static string HunspellEngineName {
            get {
                return ResourceManager.GetString("HunspellEngineName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} spelling engine does not support {1}..
        /// </summary>
        public static string LanguageNotSupportedDetails {
            get {
                return ResourceManager.GetString("LanguageNotSupportedDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spelling is not checked for {0}.
        /// </summary>
        public static string LanguageNotSupportedMessage {
            get {
                return ResourceManager.GetString("LanguageNotSupportedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Supported languages:.
        /// </summary>
        public static string SupportedLanguagesTitle {
            get {
                return ResourceManager.GetString("SupportedLanguagesTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to User dictionaries.
        /// </summary>
        public static string UserDictionariesEngineName {
            get {
                return ResourceManager.GetString("UserDictionariesEngineName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Microsoft Word.
        /// </summary>
        public static string WordEngineName {
            get {
                return ResourceManager.GetString("WordEngineName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Spelling with Microsoft Word is suspended for a minute after repeated failures..
        /// </summary>
        public static string WordEngineSuspendedWarning {
            get {
                return ResourceManager.GetString("WordEngineSuspendedWarning", resourceCulture);
            }
        }
    }
}
