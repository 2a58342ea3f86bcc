/*
 * Builds the word forms report by writing one row for each entry the word forms service returns.
 * Each row holds a case-sensitivity cell text, the language's English name looked up from the
 * entry's LCID, the word, and its correct and incorrect forms joined with ", ". The returned
 * ReportData holds only this table and no variables. The arguments and language parameters are not
 * used, so the report always lists every stored word form.
 */
using System.ComponentModel.Composition;
using Soltenor.Presentation.Domain.Reports;
using Soltenor.Presentation.Reports.Builders.Factories.Interfaces;
using Soltenor.Presentation.Reports.Builders.ReportBuilders.Implementations;
using Soltenor.Terminology.Reports.Data;
using Soltenor.Terminology.WordForms.Services.Interfaces;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Presentation.Projects.Services.Interfaces;
using Soltenor.Presentation.Resources;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;
using Soltenor.Utilities.System;

namespace Soltenor.Terminology.Reports.Builders
{
	[Export]
	public class WordFormsReportBuilder : BaseReportBuilder
	{
		readonly IWordFormsService _wordFormsService;
        readonly ILanguageService _languageService;

        public override string UniqueName => "Word forms";

		protected override string TemplateName => @"WordFormsTemplate.xls";

		[ImportingConstructor]
		public WordFormsReportBuilder
		(
            IReportFactory reportFactory,
			IBlFileService blFileService,
            IProjectService projectService,
			ISystemUtils systemUtils,
			IWordFormsService wordFormsService,
            ILanguageService languageService
		)
			: base(reportFactory, blFileService, projectService, systemUtils)
		{
			_wordFormsService = wordFormsService;
			_languageService = languageService;
		}

		protected override ReportData GetReportData
		(
			ReportArguments arguments,
			string languageCode = null,
			string languageName = null
		)
		{
			var dataSet = new WordFormsDataset.WordFormsDataTable();

			// An empty store still yields the table, with no rows.
			foreach(var wordForm in _wordFormsService.GetAll())
				dataSet.AddWordFormsRow
				(
					wordForm.IsCaseSensitive
						? Grids.CaseSensitiveCell
						: Grids.CaseInsensitiveCell,
					_languageService.Get(wordForm.Lcid, true).EnglishName,
					wordForm.Word,
                    wordForm.CorrectForms.ToDelimitedString(", "),
                    wordForm.IncorrectForms.ToDelimitedString(", ")
                );

			// The collection initializer calls Add on the existing Tables collection rather than
			// replacing it.
			return new ReportData
			{
				Tables = {dataSet}
			};
		}

		/// <summary>
		/// Unlike the terminology report, this one is not gated on any setting.
		/// </summary>
		public override bool CanCreate()
		{
			return true;
		}
	}
}
