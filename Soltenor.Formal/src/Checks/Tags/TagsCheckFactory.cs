/*
 * Makes the tag-consistency check available through MEF. The check is active when the
 * InconsistentTagsInSourceAndTarget setting is on. Each check created receives the custom-ignores
 * service and the IgnoreTagId setting.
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

namespace Soltenor.Formal.Checks.Tags
{
    [Export(typeof(ICheckFactory))]
    internal class TagsCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Tags.InconsistentTagsInSourceAndTarget.Value;

        private readonly ICustomIgnoresService _customIgnoresService;

        [ImportingConstructor]
        public TagsCheckFactory(IAppSettingsService settingsService, ICustomIgnoresService customIgnoresService)
            : base(settingsService)
        {
            _customIgnoresService = customIgnoresService;
        }

        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            // IgnoreTagId is read each time a check is created, so a check keeps the value that
            // was current when it was built.
            return new TagsCheck(_customIgnoresService, Settings.Formal.Tags.IgnoreTagId.Value);
        }

        /// <summary>
        /// The only error kind declared as produced is DifferentTags, the same kind TagsCheck emits
        /// and passes to the ignore service.
        /// </summary>
        public override IReadOnlyList<Guid> GetProducedErrorKindIds() => new[] { ErrorKind.Formal.Tags.DifferentTags.Id };
    }
}
