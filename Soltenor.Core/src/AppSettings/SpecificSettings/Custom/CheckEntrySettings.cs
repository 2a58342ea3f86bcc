/*
 * Describes one user-defined check: a text expression plus five flag settings, each wrapped in
 * AppSetting and created on first read. A data-contract deserializer that skips constructors, or
 * input that omits a member, still yields non-null settings. ToString flattens the whole entry
 * into one line.
 */
using System;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

namespace Soltenor.Core.AppSettings.SpecificSettings.Custom
{
    [DataContract]
    public class CheckEntrySettings : BaseCompositeSettings
    {
        private AppSetting<string> _expression;
        private AppSetting<bool> _isCaseSensitive;
        private AppSetting<bool> _wholeWords;
        private AppSetting<bool> _isRegularExpression;
        private AppSetting<bool> _includeTags;
        private AppSetting<bool> _powerSyntax;

        public event Action PropertyChanged;


        /// <summary>
        /// Starts as an empty string rather than null, so callers can read Expression.Value on a
        /// fresh entry without a null check.
        /// </summary>
        [DataMember]
        public AppSetting<string> Expression { get => _expression ?? (_expression = new AppSetting<string>(string.Empty)); set => _expression = value; }

        [DataMember]
        public AppSetting<bool> IsCaseSensitive { get => _isCaseSensitive ?? (_isCaseSensitive = new AppSetting<bool>()); set => _isCaseSensitive = value; }


        [DataMember]
        public AppSetting<bool> WholeWords { get => _wholeWords ?? (_wholeWords = new AppSetting<bool>()); set => _wholeWords = value; }


        [DataMember]
        public AppSetting<bool> IsRegularExpression { get => _isRegularExpression ?? (_isRegularExpression = new AppSetting<bool>()); set => _isRegularExpression = value; }


        [DataMember]
        public AppSetting<bool> IncludeTags { get => _includeTags ?? (_includeTags = new AppSetting<bool>()); set => _includeTags = value; }


        [DataMember]
        public AppSetting<bool> PowerSyntax { get => _powerSyntax ?? (_powerSyntax = new AppSetting<bool>()); set => _powerSyntax = value; }


        /// <summary>
        /// Labels the flags with single letters in property order: C case, W whole words, R regex,
        /// T tags, P power syntax. Reading them here also creates any setting that is still
        /// missing.
        /// </summary>
        public override string ToString()
        {
            return $"Expression:{Expression.Value}. C:{IsCaseSensitive.Value}. W:{WholeWords.Value}. R:{IsRegularExpression.Value}. T:{IncludeTags.Value}. P:{PowerSyntax.Value}";
        }
    }
}
