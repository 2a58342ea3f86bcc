/*
 * Fills spreadsheet templates with report data through FlexCel. A subclass supplies tables and
 * variables through GetReportData, and Create or CreateByLanguages merges them with shared header
 * values, loads the template through the report factory and runs the FlexCel report against its
 * workbook. CreateByLanguages repeats that for each target language of the loaded files, passing
 * the language code and name down so subclasses can filter. The GetLanguageInfo overloads turn
 * segments into per-language counts for subclasses to place in their data. GetTemplate picks the
 * file name, and subclasses may override it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.Report;
using CommonServiceLocator;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Exceptions;
using Soltenor.Core.Segments;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Profiles;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Utilities.Logs;
using Soltenor.Utilities.System;

namespace Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations
{
    public abstract class BaseReportBuilder : IReportBuilder
    {
        abstract protected string TemplateName { get; }
        abstract public string UniqueName { get; }

        readonly IReportFactory _reportFactory;
        protected readonly IBlFileService _blFileService;
        readonly IProjectService _projectService;
        protected readonly ISystemUtils _systemUtils;

        protected abstract ReportData GetReportData(ReportArguments arguments, string languageCode = null, string languageName = null);
        public abstract bool CanCreate();

        /// <summary>
        /// Builds the path from the entry assembly's directory, the Reports\Templates folder and
        /// the name GetTemplate returns for these arguments, so templates are looked up beside the
        /// executable.
        /// </summary>
        string GetTemplatePath(ReportArguments arguments)
        {
            var assembly = _systemUtils.Assembly.EntryLocation;
            var coreDir = _systemUtils.Path.GetDirectory(assembly);
            return _systemUtils.Path.Combine(coreDir, "Reports\\Templates", GetTemplate(arguments));
        }

        protected virtual string GetTemplate(ReportArguments arguments)
        {
            return TemplateName;
        }

        protected BaseReportBuilder(IReportFactory reportFactory, IBlFileService blFileService, IProjectService projectService, ISystemUtils systemUtils)
        {
            _reportFactory = reportFactory;
            _blFileService = blFileService;
            _projectService = projectService;
            _systemUtils = systemUtils;
        }

        public IReport Create(ReportArguments arguments)
        {
            using (var fr = new FlexCelReport(true))
            {
                // These header values go to every report. ProjectName reads CurrentProject, so a
                // project has to be loaded when Create runs.
                var globals = new Dictionary<string, object>();
                globals["GenDate"] = DateTime.Now;
                globals["ProjectNumber"] = string.Empty;
                globals["ProjectName"] = _projectService.CurrentProject.Name;
                globals["SoltenorVersion"] = _systemUtils.Assembly.VersionString;
                globals["ProfileName"] = GetProfileName();

                // Data is gathered before the template is loaded, so a failing GetReportData never
                // reaches the factory.
                var data = GetReportData(arguments);

                foreach (var table in data.Tables)
                {
                    fr.AddTable(table.TableName, table);
                }

                // Union drops only pairs that match in both key and value. A subclass variable
                // that shares a key with a global but has another value is therefore set after the
                // global.
                foreach (var variable in globals.Union(data.Variables))
                {
                    fr.SetValue(variable.Key, variable.Value);
                }

                // The FlexCelReport is disposed when the using block ends, while the filled report
                // is handed back to the caller.
                var report = _reportFactory.Create(arguments.ReportType, GetTemplatePath(arguments));
                fr.Run(report.WorkBook);

                return report;
            }
        }

        public Dictionary<string, IReport> CreateByLanguages(ReportArguments arguments)
        {
            var reports = new Dictionary<string, IReport>();
            // Gives one language per target language of the loaded files, skipping Unresolved and
            // processed in English-name order.
            var languages = _blFileService.GetLoadedFiles()
                .Select(f => f.Languages.Target)
                .Where(l => l.Id != Utilities.Languages.Language.Unresolved.Id)
                .OrderBy(l => l.EnglishName).Distinct();
            foreach (var language in languages)
            {
                using (var fr = new FlexCelReport(true))
                {
                    var globals = new Dictionary<string, object>
                    {
                        ["GenDate"] = DateTime.Now,
                        ["ProjectNumber"] = string.Empty,
                        ["ProjectName"] = _projectService.CurrentProject.Name,
                        ["SoltenorVersion"] = _systemUtils.Assembly.VersionString,
                        ["ProfileName"] = GetProfileName()
                    };

                    try
                    {
                        // A ReportException anywhere in this block skips the rest of the work for
                        // this language only, and the loop goes on with the next one. Other
                        // exception types still propagate.
                        var data = GetReportData(arguments, language.Code, language.EnglishName);

                        foreach (var table in data.Tables)
                        {
                            fr.AddTable(table.TableName, table);
                        }

                        foreach (var variable in globals.Union(data.Variables))
                        {
                            fr.SetValue(variable.Key, variable.Value);
                        }

                        var report = _reportFactory.Create(arguments.ReportType, GetTemplatePath(arguments));
                        // Reports are keyed by language code.
                        reports.Add(language.Code, report);
                        fr.Run(report.WorkBook);
                    }
                    catch (ReportException)
                    {
                    }
                }
            }

            return reports;
        }

        protected string GetLanguageInfo(IEnumerable<TuViewModel> viewModels, string languageName)
        {
            return GetLanguageInfo(viewModels.Select(x => x.Target), languageName);
        }

        /// <summary>
        /// Counts segments per language English name, then adds a zero-count row for each
        /// loaded-file target language that has no segments. With three French segments and loaded
        /// French and German files this gives French 3 and German 0. A non-null languageName keeps
        /// only that language's row, and rows are sorted by name before formatting.
        /// </summary>
        protected string GetLanguageInfo(IEnumerable<Core.Segments.SegmentViewModel> viewModels, string languageName)
        {
            var viewModelGroups = viewModels
                .GroupBy(e => e.SegmentLanguage.EnglishName)
                .Select(gr => new LanguageReportInfo { Language = gr.Key, TuCount = gr.Count() });
            var languageReportInfos = viewModelGroups.ToList();
            var additionalLanguages = _blFileService.GetLoadedFiles().Select(f => f.Languages.Target).Where(l => l.Id != Utilities.Languages.Language.Unresolved.Id).Distinct()
                .Where(l => languageReportInfos.All(x => x.Language != l.EnglishName)).Select(l => new LanguageReportInfo { Language = l.EnglishName, TuCount = 0 });
            languageReportInfos.AddRange(additionalLanguages);
            var languageInfos = languageReportInfos.Where(x => languageName == null || x.Language == languageName).OrderBy(x => x.Language);
            return GetLanguageInfo(languageInfos);
        }

        protected string GetLanguageInfo(IEnumerable<LanguageReportInfo> languageReportInfos)
        {
            return ExcelHighlighter.HighlightLanguageInfo(languageReportInfos);
        }

        /// <summary>
        /// Returns the loaded profile name with a trailing asterisk when it has unsaved changes, so
        /// Default becomes Default*. With no profile loaded it returns an empty string. If
        /// resolving or reading the view model throws, the error is logged and an empty string is
        /// returned so report creation continues.
        /// </summary>
        string GetProfileName()
        {
            try
            {
                var profileViewModel = ServiceLocator.Current.GetInstance<ProfileViewModel>();
                var loadedProfile = profileViewModel.LoadedProfile;
                if (string.IsNullOrEmpty(loadedProfile))
                {
                    return string.Empty;
                }

                return loadedProfile + (profileViewModel.IsProfileModified ? "*" : string.Empty);
            }
            catch (Exception ex)
            {
                CrashFileLogger.Log(ex, "BaseReportBuilder.GetProfileName");
                return string.Empty;
            }
        }
    }
}
