/*
 * Holds two switches for quote and apostrophe checks. Each is created lazily through its getter
 * and serialized under its property name, and IsActivated is true when either one is on.
 */
#region using

using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;

#endregion

namespace Soltenor.Core.AppSettings.SpecificSettings.Formals
{
    [DataContract]
    public class QuotesApostrophesSettings : BaseSettings
    {
        private AppSetting<bool> _apostroph;

        private AppSetting<bool> _quotes;

        #region Overriden implementations

        /// <summary>
        /// Reading either property here creates its wrapper if it was still null.
        /// </summary>
        public override bool IsActivated => Apostroph.Value || Quotes.Value;

        #endregion Overriden implementations

        [DataMember]
        public AppSetting<bool> Apostroph
        {
            get => _apostroph ?? (_apostroph = new AppSetting<bool>());
            set => _apostroph = value;
        }

        [DataMember]
        public AppSetting<bool> Quotes
        {
            get => _quotes ?? (_quotes = new AppSetting<bool>());
            set => _quotes = value;
        }
    }
}
