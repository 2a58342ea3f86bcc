/*
 * Stores the untranslatables check options: forward and reverse enable flags, several inclusion
 * flags, a space-separated token string and a list of preset terms. Each setting is created on
 * first read. IsUntranslatablesEnabled and IsForwardUntranslatablesEnabled share one backing
 * field, so both names expose the same AppSetting instance.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class UntranslatablesSettings : BaseSettings
    {
        private AppSetting<bool> _isUntranslatablesEnabled;
        private AppSetting<bool> _isReverseUntranslatablesEnabled;
        private AppSetting<bool> _includeMixedLettersDigits;
        private AppSetting<bool> _includeMixedCaseLatin;
        private AppSetting<string> _afterDigitsIgnores;
        private AppSetting<bool> _includeUpperCaseLatin;
        private AppSetting<bool> _ignoreDifferentSpaceTypes;
        private AppSetting<List<string>> _untranslatablesList;

        /// <summary>
        /// Only the forward flag counts here, so turning on IsReverseUntranslatablesEnabled alone
        /// leaves the group inactive.
        /// </summary>
        public override bool IsActivated => IsUntranslatablesEnabled.Value;


        [DataMember]
        public AppSetting<bool> IsUntranslatablesEnabled { get => _isUntranslatablesEnabled ?? (_isUntranslatablesEnabled = new AppSetting<bool>()); set => _isUntranslatablesEnabled = value; }


        [DataMember]
        public AppSetting<bool> IsReverseUntranslatablesEnabled { get => _isReverseUntranslatablesEnabled ?? (_isReverseUntranslatablesEnabled = new AppSetting<bool>()); set => _isReverseUntranslatablesEnabled = value; }


        [DataMember]
        public AppSetting<bool> IncludeMixedLettersDigits { get => _includeMixedLettersDigits ?? (_includeMixedLettersDigits = new AppSetting<bool>()); set => _includeMixedLettersDigits = value; }


        [DataMember]
        public AppSetting<bool> IncludeMixedCaseLatin { get => _includeMixedCaseLatin ?? (_includeMixedCaseLatin = new AppSetting<bool>()); set => _includeMixedCaseLatin = value; }


        [DataMember]
        public AppSetting<bool> IncludeUpperCaseLatin { get => _includeUpperCaseLatin ?? (_includeUpperCaseLatin = new AppSetting<bool>()); set => _includeUpperCaseLatin = value; }


        [DataMember]
        public AppSetting<bool> IgnoreDifferentSpaceTypes { get => _ignoreDifferentSpaceTypes ?? (_ignoreDifferentSpaceTypes = new AppSetting<bool>()); set => _ignoreDifferentSpaceTypes = value; }


        /// <summary>
        /// The preset list comes from GetDefaultUntranslatables, which builds a new list on every
        /// call. Each settings object therefore gets its own list, and edits to one do not reach
        /// another instance.
        /// </summary>
        [DataMember]
        public AppSetting<List<string>> UntranslatablesList { get => _untranslatablesList ?? (_untranslatablesList = new AppSetting<List<string>>(GetDefaultUntranslatables())); set => _untranslatablesList = value; }


        /// <summary>
        /// Kept as a single space-separated string, not a list, so the code that reads it must
        /// split it into tokens. The default holds sixteen tokens.
        /// </summary>
        [DataMember]
        public AppSetting<string> AfterDigitsIgnores { get => _afterDigitsIgnores ?? (_afterDigitsIgnores = new AppSetting<string>("D A V W hPa m cm mm ft in Hz kHz MHz ms x fps")); set => _afterDigitsIgnores = value; }


        /// <summary>
        /// This is a second name for the same field as IsUntranslatablesEnabled. Whichever getter
        /// runs first creates the shared instance, and a set through either name is seen by both.
        /// Both are DataMembers, so the value is serialized twice under different names, and on
        /// load whichever setter runs last decides the value.
        /// </summary>
        [DataMember]
        public AppSetting<bool> IsForwardUntranslatablesEnabled { get => _isUntranslatablesEnabled ?? (_isUntranslatablesEnabled = new AppSetting<bool>()); set => _isUntranslatablesEnabled = value; }


        /// <summary>
        /// Builds a fresh list of twenty-one preset terms on every call. Several entries are
        /// prefixes of longer entries in the same list.
        /// </summary>
        private static List<string> GetDefaultUntranslatables()
        {
            return new List<string>
            {
                "Apple",
                "FreeBSD",
                "Linux",
                "Mac OS",
                "Mac OS X",
                "Macintosh",
                "OS X",
                "Windows",
                "Windows XP",
                "Windows Vista",
                "Windows 7",
                "Windows 8",
                "Windows 2000 Professional",
                "Windows XP Home",
                "Windows XP Professional",
                "Windows XP Professional x64 Edition",
                "Windows Server 2003",
                "Windows Server 2008",
                "Windows Server 2008 R2",
                "Windows Server 2012",
                "Windows Server 2012 R2",
            };
        }
    }
}
