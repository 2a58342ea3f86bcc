namespace Soltenor.Presentation.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан генератором классов StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Search {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Search() {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltenor.Presentation.Resources.Search", typeof(Search).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        public static string AddAsCheckButtonText {
            get {
                return ResourceManager.GetString("AddAsCheckButtonText", resourceCulture);
            }
        }
        
        public static string AddedCustomCheck {
            get {
                return ResourceManager.GetString("AddedCustomCheck", resourceCulture);
            }
        }
        
        public static string CaseSensitiveOptionText {
            get {
                return ResourceManager.GetString("CaseSensitiveOptionText", resourceCulture);
            }
        }
        
        public static string CaseSensitiveOptionTooltip {
            get {
                return ResourceManager.GetString("CaseSensitiveOptionTooltip", resourceCulture);
            }
        }
        
        public static string CustomCheckFromSearch {
            get {
                return ResourceManager.GetString("CustomCheckFromSearch", resourceCulture);
            }
        }
        
        public static string DifferentAmountSourceAndTarget {
            get {
                return ResourceManager.GetString("DifferentAmountSourceAndTarget", resourceCulture);
            }
        }
        
        public static string ExportSearchByLanguageBarText {
            get {
                return ResourceManager.GetString("ExportSearchByLanguageBarText", resourceCulture);
            }
        }
        
        public static string ExportSearchResultsBarText {
            get {
                return ResourceManager.GetString("ExportSearchResultsBarText", resourceCulture);
            }
        }
        
        public static string ExpressionsColumnHeader {
            get {
                return ResourceManager.GetString("ExpressionsColumnHeader", resourceCulture);
            }
        }
        
        public static string FindButtonText {
            get {
                return ResourceManager.GetString("FindButtonText", resourceCulture);
            }
        }
        
        public static string IncludeTagsOptionText {
            get {
                return ResourceManager.GetString("IncludeTagsOptionText", resourceCulture);
            }
        }
        
        public static string IncludeTagsOptionTooltip {
            get {
                return ResourceManager.GetString("IncludeTagsOptionTooltip", resourceCulture);
            }
        }
        
        public static string InvalidPowerSearchTooltip {
            get {
                return ResourceManager.GetString("InvalidPowerSearchTooltip", resourceCulture);
            }
        }
        
        public static string InvalidRegularExpressionTooltip {
            get {
                return ResourceManager.GetString("InvalidRegularExpressionTooltip", resourceCulture);
            }
        }
        
        public static string NoResultsFoundText {
            get {
                return ResourceManager.GetString("NoResultsFoundText", resourceCulture);
            }
        }
        
        public static string PowerParseLexingError {
            get {
                return ResourceManager.GetString("PowerParseLexingError", resourceCulture);
            }
        }
        
        public static string PowerParserNotEnoughArgumentsForBinary {
            get {
                return ResourceManager.GetString("PowerParserNotEnoughArgumentsForBinary", resourceCulture);
            }
        }
        
        public static string PowerParserNothingToInverse {
            get {
                return ResourceManager.GetString("PowerParserNothingToInverse", resourceCulture);
            }
        }
        
        public static string PowerParserParsingError {
            get {
                return ResourceManager.GetString("PowerParserParsingError", resourceCulture);
            }
        }
        
        public static string PowerParseUnknownLexeme {
            get {
                return ResourceManager.GetString("PowerParseUnknownLexeme", resourceCulture);
            }
        }
        
        public static string PowerParseUnmatchedClosingParenthesis {
            get {
                return ResourceManager.GetString("PowerParseUnmatchedClosingParenthesis", resourceCulture);
            }
        }
        
        public static string PowerParseUnmatchedOpeningParenthesis {
            get {
                return ResourceManager.GetString("PowerParseUnmatchedOpeningParenthesis", resourceCulture);
            }
        }
        
        public static string PowerParseWhitespaceMissing {
            get {
                return ResourceManager.GetString("PowerParseWhitespaceMissing", resourceCulture);
            }
        }
        
        public static string PowerSearchOptionText {
            get {
                return ResourceManager.GetString("PowerSearchOptionText", resourceCulture);
            }
        }
        
        public static string PowerSearchOptionTooltip {
            get {
                return ResourceManager.GetString("PowerSearchOptionTooltip", resourceCulture);
            }
        }
        
        public static string RegularExpressionOptionText {
            get {
                return ResourceManager.GetString("RegularExpressionOptionText", resourceCulture);
            }
        }
        
        public static string RegularExpressionOptionTooltip {
            get {
                return ResourceManager.GetString("RegularExpressionOptionTooltip", resourceCulture);
            }
        }
        
        public static string ReplacePreview {
            get {
                return ResourceManager.GetString("ReplacePreview", resourceCulture);
            }
        }
        
        public static string ReplaceWithLabel {
            get {
                return ResourceManager.GetString("ReplaceWithLabel", resourceCulture);
            }
        }
        
        public static string Searching {
            get {
                return ResourceManager.GetString("Searching", resourceCulture);
            }
        }
        
        public static string SearchInSource {
            get {
                return ResourceManager.GetString("SearchInSource", resourceCulture);
            }
        }
        
        public static string SearchInTarget {
            get {
                return ResourceManager.GetString("SearchInTarget", resourceCulture);
            }
        }
        
        public static string SearchModeHeader {
            get {
                return ResourceManager.GetString("SearchModeHeader", resourceCulture);
            }
        }
        
        public static string SearchTabHeader {
            get {
                return ResourceManager.GetString("SearchTabHeader", resourceCulture);
            }
        }
        
        public static string SourceAndTarget {
            get {
                return ResourceManager.GetString("SourceAndTarget", resourceCulture);
            }
        }
        
        public static string SourceExpressionNullText {
            get {
                return ResourceManager.GetString("SourceExpressionNullText", resourceCulture);
            }
        }
        
        public static string SourceNotTarget {
            get {
                return ResourceManager.GetString("SourceNotTarget", resourceCulture);
            }
        }
        
        public static string TargetExpressionNullText {
            get {
                return ResourceManager.GetString("TargetExpressionNullText", resourceCulture);
            }
        }
        
        public static string TargetNotSource {
            get {
                return ResourceManager.GetString("TargetNotSource", resourceCulture);
            }
        }
        
        public static string TotalFormatString {
            get {
                return ResourceManager.GetString("TotalFormatString", resourceCulture);
            }
        }
        
        public static string WholeWordsOptionText {
            get {
                return ResourceManager.GetString("WholeWordsOptionText", resourceCulture);
            }
        }
        
        public static string WholeWordsOptionTooltip {
            get {
                return ResourceManager.GetString("WholeWordsOptionTooltip", resourceCulture);
            }
        }
    }
}
