// Stand-in for the Xceed DataGrid views and themes (Xceed.Wpf.DataGrid.Views) and the shared theme
// resource dictionary the theme pack derives from (Xceed.Wpf.Controls.Markup).
using System;
using System.Reflection;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Views
{
    public abstract class ViewBase : DependencyObject
    {
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.Register(nameof(Theme), typeof(Theme), typeof(ViewBase));

        public Theme Theme { get => (Theme)GetValue(ThemeProperty); set => SetValue(ThemeProperty, value); }
    }

    public abstract class UIViewBase : ViewBase { }

    public class TableView : UIViewBase { }

    public class TableflowView : TableView
    {
        public static readonly DependencyProperty IsDeferredLoadingEnabledProperty =
            DependencyProperty.Register(nameof(IsDeferredLoadingEnabled), typeof(bool), typeof(TableflowView), new PropertyMetadata(false));
        public static readonly DependencyProperty ContainerHeightProperty =
            DependencyProperty.Register(nameof(ContainerHeight), typeof(double), typeof(TableflowView), new PropertyMetadata(double.NaN));

        public bool IsDeferredLoadingEnabled { get => (bool)GetValue(IsDeferredLoadingEnabledProperty); set => SetValue(IsDeferredLoadingEnabledProperty, value); }
        public double ContainerHeight { get => (double)GetValue(ContainerHeightProperty); set => SetValue(ContainerHeightProperty, value); }
    }

    public class TreeGridflowView : TableflowView { }

    /// <summary>A look of the grid; TargetView attributes name the views it is made for.</summary>
    public abstract class Theme : DependencyObject { }

    [TargetView(typeof(TableflowView))]
    [TargetView(typeof(TableView))]
    public class AeroNormalColorTheme : Theme { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TargetViewAttribute : Attribute
    {
        public TargetViewAttribute(Type viewType) { ViewType = viewType; }
        public Type ViewType { get; private set; }
    }
}

namespace Xceed.Wpf.Controls.Markup
{
    /// <summary>Theme resources of an assembly, found under the base URI the subclass gives.</summary>
    public abstract class SharedThemeResourceDictionary : ResourceDictionary
    {
        protected abstract Uri GetBaseUri();

        protected static Uri CreateBaseUri(Assembly assembly) =>
            new Uri("pack://application:,,,/" + assembly.GetName().Name + ";component/", UriKind.Absolute);
    }
}
