/*
 * A WPF user control that displays a message and shows or collapses itself according to whether a
 * collection has items. Two dependency properties drive this: IsCollectionEmpty maps true to
 * Visible and false to Collapsed, while NotVisibleItemsCount sends a count through a static
 * converter configured to show the control when it is empty. Whichever property changed last
 * decides the control's visibility.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Windows = System.Windows;
using UserControl = System.Windows.Controls.UserControl;
using Soltenor.Presentation.UI.Converters;

namespace Soltenor.Presentation.CustomControls
{
    public partial class NoItemsInformer : UserControl
    {
        /// <summary>
        /// Static, so every instance uses this one converter instance.
        /// </summary>
        private static readonly CollectionVisibilityConverter _visibilityConverter = new CollectionVisibilityConverter { VisibleIfEmpty = true };
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(NoItemsInformer));
        public static readonly DependencyProperty NotVisibleItemsCountProperty =
            DependencyProperty.Register("NotVisibleItemsCount", typeof(int?), typeof(NoItemsInformer), new PropertyMetadata(NotVisibleItemsCountChanged));

        /// <summary>
        /// The default of true does not by itself set Visibility, because WPF raises the change
        /// callback only when the value actually changes from its default.
        /// </summary>
        public static readonly DependencyProperty IsCollectionEmptyProperty =
            DependencyProperty.Register("IsCollectionEmpty", typeof(bool), typeof(NoItemsInformer), new PropertyMetadata(true, IsCollectionEmptyChanged));

        /// <summary>
        /// When the new value is null, visibility is left as it was.
        /// </summary>
        private static void NotVisibleItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as NoItemsInformer;

            if (self != null)
            {
                // A boxed int unboxes to int? here, so the count reaches SetVisibility(int).
                var itemsCount = e.NewValue as int?;

                if (itemsCount.HasValue)
                {
                    self.SetVisibility(itemsCount.Value);
                }
            }
        }

        /// <summary>
        /// This is the IsCollectionEmpty callback; e.NewValue is always a bool for this property.
        /// </summary>
        private static void IsCollectionEmptyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as NoItemsInformer;

            if (self != null)
            {
                var isCollectionEmpty = (bool)e.NewValue;

                self.SetVisibility(isCollectionEmpty);
            }

        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public int? NotVisibleItemsCount
        {
            get
            {
                return (int?)GetValue(NotVisibleItemsCountProperty);
            }
            set
            {
                SetValue(NotVisibleItemsCountProperty, value);
            }
        }

        public bool IsCollectionEmpty
        {
            get
            {
                return (bool)GetValue(IsCollectionEmptyProperty);
            }
            set
            {
                SetValue(IsCollectionEmptyProperty, value);
            }
        }

        public NoItemsInformer()
        {
            InitializeComponent();
        }

        public void SetVisibility(bool isCollectionEmpty)
        {
            Visibility = isCollectionEmpty ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The converter's result is cast straight to Visibility, so for an int input it must
        /// return a Visibility value or this cast throws.
        /// </summary>
        public void SetVisibility(int itemsCount)
        {
            Visibility = (Visibility)_visibilityConverter.Convert(itemsCount, this.GetType(), null, CultureInfo.InvariantCulture);
        }
    }
}
