/*
 * The editor for one translation unit, bound through the Tu property and disabled whenever Tu is
 * null. Return commits the target segment editor's changes and Escape rolls them back, and either
 * one then publishes a SegmentEditorUpdateMessage on the event bus. Focus that arrives on the
 * control is passed to the target editor. When keyboard focus moves to an element outside this
 * control and outside any context menu, the segment is committed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonServiceLocator;
using Soltenor.Core.Messages.Segments;
using Soltenor.Core.Messaging;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls
{
    public partial class TuEditor
    {
        public TuViewModel Tu
        {
            get { return (TuViewModel)GetValue(TuProperty); }
            set { SetValue(TuProperty, value); }
        }

        public static readonly DependencyProperty TuProperty =
            DependencyProperty.Register("Tu", typeof(TuViewModel), typeof(TuEditor), new PropertyMetadata(TuChanged));

        private readonly IEventBus _eventBus;

        private static void TuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                element.IsEnabled = e.NewValue != null;
            }
        }

        /// <summary>
        /// The change callback does not run for the null default, so the initial enabled state is
        /// set here.
        /// </summary>
        public TuEditor()
        {
            _eventBus = ServiceLocator.Current.GetInstance<IEventBus>();
            InitializeComponent();
            IsEnabled = Tu != null;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only unmodified Return or Escape is handled, and only when a TU is bound. The update
            // message is published after either a commit or a rollback.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    if (Tu != null)
                    {
                        if (e.Key == Key.Return) TargetSegmentEditor.UpdateSegment();
                        if (e.Key == Key.Escape) TargetSegmentEditor.RollbackChanges();
                        _eventBus.Publish(new SegmentEditorUpdateMessage());
                    }
                }
            }
        }

        // Don't remove. Needed to correctly set the focus when a TU is selected from the document
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            TargetSegmentEditor.Focus();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Focus that moves into this control or into a context menu does not commit. When NewFocus
        /// is null or is not a DependencyObject, the walk returns false and the segment is
        /// committed.
        /// </summary>
        private void OnLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var focusedElement = e.NewFocus as DependencyObject;
            if (IsInsideThisOrContextMenu(focusedElement))
            {
                return;
            }

            TargetSegmentEditor.UpdateSegment();
        }

        /// <summary>
        /// Walks upward from the element to the root. It returns true when it reaches this control
        /// or any ContextMenu.
        /// </summary>
        private bool IsInsideThisOrContextMenu(DependencyObject element)
        {
            while (element != null)
            {
                if (element == this || element is ContextMenu)
                {
                    return true;
                }

                var parent = LogicalTreeHelper.GetParent(element);

                if (parent == null && element is Visual) //the logical tree cannot go over template boundaries
                {
                    parent = VisualTreeHelper.GetParent(element);
                }

                element = parent;
            }

            return false;
        }
    }
}
