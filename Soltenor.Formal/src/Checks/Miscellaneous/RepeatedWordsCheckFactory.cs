/*
 * Exported through MEF as a check factory, it is active only while the repeated-words setting is
 * on. For each request it creates a new RepeatedWordsCheck and ignores the criteria argument.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Checking.Checks.Interfaces;
using Soltenor.Core.Checking.Criterias;
using Soltenor.Core.Checking.Factories.Implementations;
using Soltenor.Core.Checking.Factories.Interfaces;

namespace Soltenor.Formal.Checks.Miscellaneous;

[Export(typeof(ICheckFactory))]
internal class RepeatedWordsCheckFactory : CommonCheckFactory
{
    public override bool IsActive => Settings.Formal.Miscellaneous.RepeatedWords.Value;

    [ImportingConstructor]
    public RepeatedWordsCheckFactory(IAppSettingsService settingsService)
        : base(settingsService)
    {
    }

    /// <summary>
    /// The ignore-tags setting's value is read when the check is created and passed to its
    /// constructor.
    /// </summary>
    public override ICheck CreateCheck(CheckCriteria criteria) => new RepeatedWordsCheck(Settings.Formal.Miscellaneous.RepeatedWordsIgnoreTags.Value);
}
