using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Mvvm;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;

namespace Soltenor.Presentation.Options
{
    /// <summary>
    /// The tag display modes to choose from and the one in force, stored as a number in the common settings.
    /// </summary>
    [Export]
    public class TagModeViewModel : ViewModelBase
    {
        private readonly ICommonSettings _settings;

        [ImportingConstructor]
        public TagModeViewModel(ICommonSettings settings)
        {
            _settings = settings;
        }

        public IEnumerable<TagMode> TagModes => Enum.GetValues(typeof(TagMode)).Cast<TagMode>();

        public TagMode CurrentTagMode
        {
            get => (TagMode)_settings.TagMode;
            set
            {
                if ((int)value == _settings.TagMode) return;
                _settings.TagMode = (int)value;
                OnPropertyChanged();
            }
        }
    }
}
