/*
 * Region name keys and two-digit sort hints; zero padding keeps ordinal order equal to numeric
 * order, so "09" sorts before "10" where "9" would sort after it.
 */
namespace Soltenor.Presentation.PrismExtensions.Constants
{
    public static class RegionNames
    {
        public const string ReportTabs = "ReportTabs";
        public const string ProjectTabs = "ProjectTabs";
    }

    public static class SortHints
    {
        public const string First = "01";
        public const string Second = "02";
        public const string Third = "03";
        public const string Fourth = "04";
        public const string Fifth = "05";
        public const string Sixth = "06";
        public const string Seventh = "07";
        public const string Eighth = "08";
        public const string Ninth = "09";
        public const string Tenth = "10";
        public const string Eleventh = "11";
    }
}
