/*
 * Base for error-category reports over a list of CheckError items. It formats title and
 * ignored-count header strings, adds TQA score variables gated by the app setting, and switches to
 * the empty template when no row would be listed. Errors and TQA are set from outside before
 * Create runs.
 */
using System.Collections.Generic;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Presentation.TQA.Services;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations
{
    public abstract class ErrorReportBuilder<T> : BaseReportBuilder, IErrorReportBuilder where T : CheckError
    {
        protected readonly IAppSettingsService _appSettings;

        public virtual string ErrorGroupName
        {
            get { return $"{UniqueName} Errors"; }
        }

        public List<T> Errors { get; set; }
        public TQAResult TQA { get; set; }

        protected ErrorReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils, IAppSettingsService appSettings)
            : base(reportFactory, blFileService, projectService, systemUtils)
        {
            _appSettings = appSettings;
        }

        const string TQADisabledPlaceholder = "-";

        /// <summary>
        /// For 5 errors of which 2 are ignored this gives "5 found, 2 ignored".
        /// </summary>
        protected string GetErrorTitle(int totalCount, int ignoredCount)
        {
            return $"{totalCount} found, {ignoredCount} ignored";
        }

        /// <summary>
        /// Returns an empty header when nothing is ignored. Otherwise, for UniqueName X and 3
        /// ignored errors, it gives "Ignored X Errors (3)".
        /// </summary>
        protected string GetIgnoredHeader(int ignoredCount)
        {
            if (ignoredCount == 0)
                return string.Empty;

            return $"Ignored {UniqueName} Errors ({ignoredCount})";
        }

        /// <summary>
        /// TQA is read only when the setting is on. Otherwise both variables get the "-"
        /// placeholder and TQA is not touched.
        /// </summary>
        protected void AddTQAVariables(ReportData data)
        {
            var isTQAEnabled = _appSettings.Settings.TQA.IsTQAEnabled.Value;
            data.Variables.Add("TQA", isTQAEnabled ? (object)TQA.TQA : TQADisabledPlaceholder);
            data.Variables.Add("TQAResult", isTQAEnabled ? TQA.Result : TQADisabledPlaceholder);
        }

        protected override string GetTemplate(ReportArguments arguments)
        {
            // Uses EmptyTemplate.xls when Errors fails IsNotNullAndFull, or when ignored items are
            // excluded and every error is ignored, since no row would remain.
            if (!Errors.IsNotNullAndFull() || (!arguments.IncludeIgnoredItems && !Errors.Any(x => !x.IsIgnored)))
            {
                return "EmptyTemplate.xls";
            }

            return TemplateName;
        }
    }
}
