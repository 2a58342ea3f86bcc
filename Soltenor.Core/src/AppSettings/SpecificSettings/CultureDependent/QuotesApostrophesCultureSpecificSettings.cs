/*
 * Holds the apostrophe characters and the quotation-mark pairs for one culture. Each is created
 * lazily with a one-item default on its first read.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.Models;


namespace Soltenor.Core.AppSettings.SpecificSettings.CultureDependent
{
    [DataContract]
    public class QuotesApostrophesCultureSpecificSettings
    {
        private AppSetting<ObservableCollection<char>> _apostrophes;
        private AppSetting<ObservableCollection<Quotes>> _quotes;

        [DataMember]
        public AppSetting<ObservableCollection<char>> Apostrophes
        {
            get => _apostrophes ?? (_apostrophes = new AppSetting<ObservableCollection<char>>(new ObservableCollection<char>(new[] { '’' })));
            set => _apostrophes = value;
        }

        [DataMember]
        public AppSetting<ObservableCollection<Quotes>> Quotes
        {
            // The default pair passes the straight double quote as both arguments of Quotes. The
            // apostrophe default above is the single character ’.
            get => _quotes ?? (_quotes = new AppSetting<ObservableCollection<Quotes>>(new ObservableCollection<Quotes>(new[] { new Quotes('\"', '\"') })));
            set => _quotes = value;
        }
    }
}
