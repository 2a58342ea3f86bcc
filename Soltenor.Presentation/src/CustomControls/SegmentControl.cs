/*
 * Shows a bound segment view through a presenter that subclasses supply, and rebuilds it when the
 * segment or the display settings change. Setting SegmentView runs the OnSegmentViewChanging hook
 * and then CreateSegmentView. A settings change queues RecreateView on the dispatcher, which takes
 * the same CreateSegmentView path but skips the hook. The settings subscription lasts only while
 * the control is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommonServiceLocator;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls.UiBuilders;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// Base of the segment viewer and editor: shows the bound segment view through its presenter, with the
    /// display settings in force, and rebuilds it when the segment or the settings change.
    /// </summary>
    public abstract class SegmentControl : UserControl, ISegmentControl
    {
        /// <summary>
        /// The callback gets the previous view, so a subclass can detach from it before the new one
        /// is built. WPF raises it only when the value really changes.
        /// </summary>
        public static readonly DependencyProperty SegmentViewProperty =
            DependencyProperty.Register(nameof(SegmentView), typeof(SegmentViewModel), typeof(SegmentControl),
                new PropertyMetadata(null, (d, e) => ((SegmentControl)d).SegmentViewChanged((SegmentViewModel)e.OldValue)));

        protected readonly IUiBuilder _uiBuilder;
        private readonly ISegmentViewSettings _settings;

        protected SegmentControl()
        {
            _uiBuilder = ServiceLocator.Current.GetInstance<IUiBuilder>();
            _settings = ServiceLocator.Current.GetInstance<ISegmentViewSettings>();
            // One delegate instance is kept so that Unloaded removes exactly the handler Loaded
            // added. BeginInvoke queues the rebuild on the UI thread instead of running it inside
            // the settings event.
            EventHandler recreate = (s, e) => Dispatcher.BeginInvoke(new Action(RecreateView));
            Loaded += (s, e) => _settings.SettingsChanged += recreate;
            Unloaded += (s, e) => _settings.SettingsChanged -= recreate;
        }

        protected abstract SegmentPresenter Presenter { get; }

        public SegmentViewModel SegmentView
        {
            get => (SegmentViewModel)GetValue(SegmentViewProperty);
            set => SetValue(SegmentViewProperty, value);
        }

        /// <summary>
        /// Null while no segment view is bound, as is Highlights.
        /// </summary>
        public ISegment Segment => SegmentView?.Segment;

        public List<SegmentRange> Highlights => SegmentView?.Highlights;

        /// <summary>
        /// Each of these reads the settings on every access, so a rebuild after SettingsChanged
        /// sees the current values.
        /// </summary>
        public bool ShowHiddenFormatting => _settings.ShowHiddenFormatting;

        public Color HiddenSymbolsColor => _settings.HiddenSymbolsColor;

        public string SegmentFontFamily => _settings.SegmentFontFamily;

        public double SegmentFontSize => _settings.SegmentFontSize;

        public bool WrapText => _settings.WrapText;

        public abstract List<Label> GetTags();

        public abstract void ClearContent();

        private void SegmentViewChanged(SegmentViewModel oldView)
        {
            // The hook runs first, so a subclass still sees the old view before the presenter
            // builds the new one.
            OnSegmentViewChanging(oldView);
            CreateSegmentView();
        }

        /// <summary>
        /// Runs before the view of a newly bound segment is built; oldView is the one being left.
        /// </summary>
        protected virtual void OnSegmentViewChanging(SegmentViewModel oldView)
        {
        }

        protected virtual void CreateSegmentView()
        {
            Presenter.CreateSegmentView();
        }

        public void RecreateView()
        {
            CreateSegmentView();
        }
    }
}
