namespace Soltenor.Presentation.Languages.ViewModels
{
    /// <summary>
    /// A language offered in a list: its code and the name shown for it.
    /// </summary>
    public class LanguageShortViewModel
    {
        public string Code { get; set; }

        public string LocalizedName { get; set; }
    }
}
