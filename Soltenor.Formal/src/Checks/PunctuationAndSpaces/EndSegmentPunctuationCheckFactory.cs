/*
 * Registers the end-of-segment punctuation check with MEF as an ICheckFactory that is active while
 * the EndSegment punctuation setting is on. The custom ignores service from the importing
 * constructor is kept and passed to every new EndSegmentPunctuationCheck, together with the
 * criteria and the whole settings object. GetProducedErrorKindIds declares the four punctuation
 * error kinds that check can emit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;
using Soltenor.Core.Checking.Services;

namespace Soltenor.Formal.Checks.PunctuationAndSpaces
{
	[Export(typeof(ICheckFactory))]
	internal class EndSegmentPunctuationCheckFactory : CommonCheckFactory
	{
		private readonly ICustomIgnoresService _customIgnoresService;

		public override bool IsActive
		{
			get
			{
				return this.Settings.Formal.Punctuations.EndSegment.Value;
			}
		}

		[ImportingConstructor]
		public EndSegmentPunctuationCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService)
			: base(settingsService)
		{
			this._customIgnoresService = customIgnoresService;
		}

		public override ICheck CreateCheck(CheckCriteria criteria)
		{
			// Settings are read from the service at creation time, so each check sees the values
			// current when it is built.
			return new EndSegmentPunctuationCheck(criteria, this._settingsService.Settings, this._customIgnoresService);
		}

		public override IReadOnlyList<Guid> GetProducedErrorKindIds()
		{
			return new[] { ErrorKind.Formal.Punctuations.WrongEndPunctuation.Id, ErrorKind.Formal.Punctuations.NotEqualPunctuationCharacters.Id, ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInTarget.Id, ErrorKind.Formal.Punctuations.MissingEndPunctuationCharactersInSource.Id };
		}
	}
}
