using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.Data.Files.Services.Interfaces;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Prism.Commands;

namespace Soltenor.Formal.ViewModels.Settings.Detectors
{
    /// <summary>
    /// Runs a detector over the units of the loaded files and adds the candidates the user picks
    /// to a settings list. The detector and the list are taken afresh on each run, so they follow
    /// the loaded profile.
    /// </summary>
    public class DetectionViewModel : ViewModelBase
    {
        private readonly IBlFileService _blFileService;
        private readonly Func<IDetector<DetectionObject>> _detector;
        private readonly Func<AppSetting<List<string>>> _list;

        public DetectionViewModel(IBlFileService blFileService, Func<IDetector<DetectionObject>> detector, Func<AppSetting<List<string>>> list)
        {
            _blFileService = blFileService;
            _detector = detector;
            _list = list;
            DetectCommand = new RelayCommand(Detect);
            AddSelectedCommand = new RelayCommand(AddSelected, () => Items.Any(x => x.IsSelected));
        }

        public ObservableCollection<DetectionObject> Items { get; } = new ObservableCollection<DetectionObject>();

        public ICommand DetectCommand { get; }

        public ICommand AddSelectedCommand { get; }

        public void Detect()
        {
            Items.Clear();
            var units = _blFileService.GetLoadedFiles().SelectMany(f => f.TranslationUnits);
            foreach (var found in _detector().Detect(units))
            {
                Items.Add(found);
            }
        }

        /// <summary>
        /// The list is replaced by a new one, so the setting reports the change.
        /// </summary>
        public void AddSelected()
        {
            var setting = _list();
            var selected = Items.Where(x => x.IsSelected).ToList();
            setting.Value = setting.Value.Concat(selected.Select(x => x.Text).Where(x => !setting.Value.Contains(x))).ToList();
            foreach (var item in selected)
            {
                Items.Remove(item);
            }
        }
    }
}
