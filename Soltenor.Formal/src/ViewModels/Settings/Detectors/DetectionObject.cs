using CommunityToolkit.Mvvm.ComponentModel;

namespace Soltenor.Formal.ViewModels.Settings.Detectors
{
    /// <summary>
    /// One candidate found by a detector: its text, how often it was found and whether the user
    /// picked it to be added to the settings list.
    /// </summary>
    public class DetectionObject : ObservableObject
    {
        private bool _isSelected;

        public DetectionObject(string text, int count)
        {
            Text = text;
            Count = count;
        }

        public string Text { get; }

        public int Count { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
