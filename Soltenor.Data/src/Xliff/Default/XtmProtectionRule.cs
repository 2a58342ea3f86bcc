/*
 * Decides whether a translation unit is protected, for the Xtm unit kind only. It pairs the unit's
 * Confirmed flag, State and StateQualifier with the matching Ignore switch in the XLIFF filter
 * settings; any other unit type is never protected. MEF exports the class as an
 * ITranslationUnitProtectionRule and supplies the settings service through the importing
 * constructor.
 */
using System.ComponentModel.Composition;
using Soltenor.Core.AppSettings.Interfaces;
using Soltenor.Core.Protection.Rules.Implementations;
using Soltenor.Core.Protection.Rules.Interfaces;
using Soltenor.Core.Segments;
using Soltenor.Data.Formats.Xtm;

namespace Soltenor.Data.Formats.Xliff.Default
{
    [Export(typeof(ITranslationUnitProtectionRule))]
    internal class XtmProtectionRule : BaseProtectionRule
    {
        [ImportingConstructor]
        public XtmProtectionRule(IAppSettingsService settingsService)
            : base(settingsService)
        {
        }

        public override bool IsProtected(ITranslationUnit unit)
        {
            if (unit is XtmTranslationUnit challengeUnit)
            {
                // One matching pair is enough to protect the unit; for example, State "final" with
                // IgnoreFinal on returns true even when Confirmed is false. The comparisons use
                // exact, case-sensitive string equality.
                if ((challengeUnit.Confirmed && Settings.XliffFilterSettings.IgnoreConfirmed.Value) ||
                    (challengeUnit.State == "signed-off" && Settings.XliffFilterSettings.IgnoreSignedOff.Value) ||
                    (challengeUnit.State == "final" && Settings.XliffFilterSettings.IgnoreFinal.Value) ||
                    (challengeUnit.StateQualifier == "exact-match" && Settings.XliffFilterSettings.IgnoreExactMatch.Value) ||
                    (challengeUnit.StateQualifier == "id-match" && Settings.XliffFilterSettings.IgnoreIdMatch.Value))
                {
                    return true;
                }

                return false;
            }

            return false;
        }
    }
}
