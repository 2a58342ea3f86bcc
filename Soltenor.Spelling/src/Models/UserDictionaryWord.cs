/*
 * Bindable wrapper for one word; assigning Word goes through the base SetProperty.
 */
using Soltenor.Core.Mvvm;

namespace Soltenor.Spelling.Models
{
    public class UserDictionaryWord : ViewModelBase
    {
        private string _word;

        public string Word
        {
            get { return _word; }
            set { SetProperty(ref _word, value, nameof(Word)); }
        }
    }
}
