/*
 * Code-behind for a user control that exposes three bindable dependency properties: a
 * SegmentViewModel to preview, a language string and an ICommand. Each is registered without
 * metadata, so it defaults to null and has no change callback. The CLR wrappers only forward to
 * GetValue and SetValue, so bindings that go straight to the dependency property behave the same
 * as code that uses the wrappers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Soltenor.Core;
using Soltenor.Core.Mvvm;
using Soltenor.Core.Segments;
using Soltenor.Utilities.Languages;

namespace Soltenor.Presentation.CustomControls
{
    public partial class AutoFixPreview
    {
        public SegmentViewModel Preview
        {
            get => (SegmentViewModel) GetValue(PreviewProperty);
            set => SetValue(PreviewProperty, value);
        }

        public string SegmentLanguage
        {
            get => (string) GetValue(SegmentLanguageProperty);
            set => SetValue(SegmentLanguageProperty, value);
        }

        public ICommand FixCommand
        {
            get => (ICommand) GetValue(FixCommandProperty);
            set => SetValue(FixCommandProperty, value);
        }

        /// <summary>
        /// The registered name must match the CLR property name, because XAML and bindings look the
        /// property up by that string.
        /// </summary>
        public static readonly DependencyProperty PreviewProperty =
            DependencyProperty.Register("Preview", typeof(SegmentViewModel), typeof(AutoFixPreview));

        public static readonly DependencyProperty SegmentLanguageProperty =
            DependencyProperty.Register("SegmentLanguage", typeof(string), typeof(AutoFixPreview));

        public static readonly DependencyProperty FixCommandProperty =
            DependencyProperty.Register("FixCommand", typeof(ICommand), typeof(AutoFixPreview));

        public AutoFixPreview()
        {
            InitializeComponent();
        }
    }
}
