/*
 * Makes the tag spacing check available through MEF as an ICheckFactory. The factory is active
 * only when the TagSpacing setting is on, and each call creates a fresh TagSpacesCheck that does
 * not use the criteria.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Tags
{
    [Export(typeof(ICheckFactory))]
    internal class TagSpacesCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Tags.TagSpacing.Value;

        [ImportingConstructor]
        public TagSpacesCheckFactory(IAppSettingsService settingsService)
            : base(settingsService)
        { }

        public override ICheck CreateCheck(CheckCriteria criteria) => new TagSpacesCheck();
    }
}
