/*
 * Button that carries an image and its stretch mode as dependency properties, so they can be set,
 * bound and styled like other WPF properties; the rest of the control comes from the XAML part
 * loaded by InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Soltenor.Presentation.CustomControls
{
    public partial class ImageButton : Button
    {

        public static readonly DependencyProperty IconProperty =
           DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ImageButton));

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageButton), new PropertyMetadata(Stretch.None));

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public ImageButton()
        {
            InitializeComponent();
        }
    }
}
