/*
 * Describes which report to build. The report type is fixed when the object is created; the tag
 * mode, ignored-item inclusion, output path and search criteria can be changed afterwards. The
 * one-argument constructor leaves TagMode at the enum's default value.
 */
using Soltenor.Core.Domain.Enums;

namespace Soltenor.Presentation.Domain.Reports
{
    public class ReportArguments
    {
        public ReportType ReportType { get; private set; }
        public TagMode TagMode { get; set; }
        public bool IncludeIgnoredItems { get; set; }
        public string ReportPath { get; set; }
        public SearchArguments SearchArguments { get; set; }
        
        public ReportArguments(ReportType reportType, TagMode tagMode)
        {
            ReportType = reportType;
            TagMode = tagMode;
        }

        public ReportArguments(ReportType reportType)
        {
            ReportType = reportType;
        }
    }
}
