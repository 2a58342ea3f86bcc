/*
 * Makes the tag-order check available through MEF. The factory is active only when the TagsOrder
 * setting is on.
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
    internal class TagsOrderCheckFactory : CommonCheckFactory
    {
        public override bool IsActive => Settings.Formal.Tags.TagsOrder.Value;

        [ImportingConstructor]
        public TagsOrderCheckFactory(IAppSettingsService settingsService)
            : base(settingsService) { }

        /// <summary>
        /// Each call creates a new TagsOrderCheck, whatever the criteria.
        /// </summary>
        public override ICheck CreateCheck(CheckCriteria criteria)
        {
            return new TagsOrderCheck();
        }
    }
}
