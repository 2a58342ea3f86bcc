/*
 * Turns the terminology errors and the TQA result set on the builder into report data for an Excel
 * template. GetReportData filters the errors by target language and ignored state and pairs each
 * with a penalty score from the TQA settings. It writes one typed row per pair and adds variables
 * for the title, the ignored count, TQA values, the word forms database file name and the
 * languages covered. Errors and TQA must be assigned before GetReportData runs. CanCreate lets the
 * report be built only while the terminology setting is activated.
 */
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Interfaces;
using Soltenor.Terminology.Reports.Data;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.System;

namespace Soltenor.Terminology.Reports.Builders
{
    [Export, Export(typeof(IErrorReportBuilder))]
	public class TerminologyReportBuilder : ErrorReportBuilder<TerminologyError>
	{
		private readonly IWordFormsService _wordFormsService;

		protected override string TemplateName => @"TerminologyTemplate.xls";

		public override string UniqueName => "Terminology";

		public override bool CanCreate()
		{
			return _appSettings.Settings.Terminology.IsActivated;
		}

		[ImportingConstructor]
		public TerminologyReportBuilder
		(
			IReportFactory reportFactory,
			IBlFileService blFileService,
			IProjectService projectService,
			ISystemUtils systemUtils,
			IAppSettingsService appSettings,
			IWordFormsService wordFormsService
		)
			: base
			  (
				  reportFactory,
				  blFileService,
				  projectService,
				  systemUtils,
				  appSettings
			  )
		{
			_wordFormsService = wordFormsService;
		}

		/// <summary>
		/// Gives only the file name of the current word forms storage, such as "forms.db" for a
		/// path ending in "/forms.db". It is empty when there is no storage or its path is null or
		/// empty.
		/// </summary>
		private string GetWordFormsDatabaseName()
		{
			var path = _wordFormsService.GetCurrentStorage()?.StoragePath;
			return string.IsNullOrEmpty(path)
				? string.Empty
				: _systemUtils.Path.GetFileName(path);
		}

		protected override ReportData GetReportData
		(
			ReportArguments arguments,
			string languageCode = null,
			string languageName = null
		)
		{
			var terminologyErrors = new TerminologyExcelErrors.TerminologyErrorsDataTable();

			// A null or empty languageCode keeps every target language, and ignored errors stay
			// only when IncludeIgnoredItems is set. GroupJoin with DefaultIfEmpty acts as a left
			// outer join: an error kind with no penalty entry gets score 0, and a kind with two
			// entries yields two rows. Because OrderBy is stable, rows sort by kind message, then
			// file, then unit index, and the earlier source-term sort only breaks ties.
			var errors = Errors.Where
				(
					error =>
					(
						(
						 string.IsNullOrEmpty(languageCode)
						 || error.File.Languages.Target.Code == languageCode
						)
						&& (arguments.IncludeIgnoredItems || !error.IsIgnored)
					)
				)
				.OrderBy(error => error.Term.SourceTerm)
				.ThenBy(error => error.Tu.FullFileName)
				.ThenBy(error => error.Tu.Index)
				.GroupJoin
				(
					_appSettings.Settings.TQA.PenaltyScores.Value,
					error => error.Kind.Id,
					s => s.ErrorKindId,
					(error, sg) => new{error,sg}
				)
				.SelectMany(e => e.sg.DefaultIfEmpty(), (e, s) => new {e, s})
				.OrderBy(e => e.e.error.Kind.Message)
				.ThenBy(e => e.e.error.Tu.FullFileName)
				.ThenBy(e => e.e.error.Tu.Index)
				.Select(e => new{error = e.e.error, score = e.s == null ? 0 : e.s.PenaltyScore.Value});

			var numErrors = 0;
			var numIgnoredErrors = 0;

			// The query is lazy, so it is evaluated here and again when the language info is built
			// below.
			foreach (var entry in errors)
			{
				var error = entry.error;
				var excelHighlighter = new ExcelHighlighter(error);
				var translationFilePath = error.Tu.FullFileName;

				var glossaryFilename = _systemUtils.Path.GetFileName(error.Glossary);

				// Values are positional and must follow the generated row method's parameter
				// order. Correct translations are joined one per line.
				terminologyErrors.AddTerminologyErrorsRow
				(
					error.Term.SourceTerm,
					error.Term.CorrectTranslations.ToDelimitedString("\n"),
					excelHighlighter.SourceText,
					excelHighlighter.TargetText,
					translationFilePath,
					error.Tu.Position,
					error.Tu.Languages.Target.EnglishName,
					error.Comment,
					error.IsProtected.ToYesNo(),
					error.IsIgnored,
					glossaryFilename,
					error.Kind.Message,
					entry.score,
					error.Match,
					error.Term.Notes
				);

				// This counts joined rows, so an error matched by two score entries counts twice.
				++numErrors;

				numIgnoredErrors += error.IsIgnored ? 1 : 0;
			}

			var reportData = new ReportData();

			reportData.Tables.Add(terminologyErrors);
			// The title is built from both the total and the ignored counts.
			reportData.Variables.Add("ErrorTitle", GetErrorTitle(numErrors, numIgnoredErrors));
			reportData.Variables.Add
								(
									"IgnoredHeader",
									GetIgnoredHeader
									(
										numIgnoredErrors
									)
								);
			reportData.Variables.Add("ErrorGroupName", ErrorGroupName);
			AddTQAVariables(reportData);

            reportData.Variables.Add("WFDBName", GetWordFormsDatabaseName());
			// Language info comes from the same filtered sequence, so it covers only errors that
			// appear in the report.
			reportData.Variables.Add
								(
									"CommonErrorsLangs",
									GetLanguageInfo
									(
										errors.Select(x => x.error),
										languageName
									)
								);

			return reportData;
		}
	}
}
