// Stand-in for the Xceed DataGrid columns, cells, column widths and cell validation
// (Xceed.Wpf.DataGrid, Xceed.Wpf.DataGrid.ValidationRules).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.ValidationRules;

namespace Xceed.Wpf.DataGrid
{
    public enum ColumnWidthUnitType { Pixel, Star }

    /// <summary>A width in pixels or a share ("*", "2*") of the room left; a double converts to pixels.</summary>
    [TypeConverter(typeof(ColumnWidthConverter))]
    public struct ColumnWidth : IEquatable<ColumnWidth>
    {
        public ColumnWidth(double value) : this(value, ColumnWidthUnitType.Pixel) { }

        public ColumnWidth(double value, ColumnWidthUnitType unitType)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }
        public ColumnWidthUnitType UnitType { get; }

        public static implicit operator ColumnWidth(double value) => new ColumnWidth(value);
        public bool Equals(ColumnWidth other) => Value.Equals(other.Value) && UnitType == other.UnitType;
        public override bool Equals(object obj) => obj is ColumnWidth other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode() ^ (int)UnitType;
        public static bool operator ==(ColumnWidth a, ColumnWidth b) => a.Equals(b);
        public static bool operator !=(ColumnWidth a, ColumnWidth b) => !a.Equals(b);

        public override string ToString() =>
            UnitType == ColumnWidthUnitType.Star ? Value.ToString(CultureInfo.InvariantCulture) + "*" : Value.ToString(CultureInfo.InvariantCulture);
    }

    public class ColumnWidthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || sourceType == typeof(double) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is double number) return new ColumnWidth(number);
            if (!(value is string text)) return base.ConvertFrom(context, culture, value);
            text = text.Trim();
            if (!text.EndsWith("*")) return new ColumnWidth(double.Parse(text, CultureInfo.InvariantCulture));
            var share = text.Substring(0, text.Length - 1);
            return new ColumnWidth(share.Length == 0 ? 1d : double.Parse(share, CultureInfo.InvariantCulture), ColumnWidthUnitType.Star);
        }
    }

    /// <summary>A grid column; PropertyChanged tells of every change of its dependency properties.</summary>
    public abstract class ColumnBase : DependencyObject, INotifyPropertyChanged
    {
        public static readonly DependencyProperty FieldNameProperty = Register(nameof(FieldName), typeof(string), null);
        public static readonly DependencyProperty TitleProperty = Register(nameof(Title), typeof(object), null);
        public static readonly DependencyProperty WidthProperty = Register(nameof(Width), typeof(ColumnWidth), new ColumnWidth(125d));
        public static readonly DependencyProperty VisibleProperty = Register(nameof(Visible), typeof(bool), true);
        public static readonly DependencyProperty VisiblePositionProperty = Register(nameof(VisiblePosition), typeof(int), int.MaxValue);
        private static readonly DependencyPropertyKey ActualWidthPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ActualWidth), typeof(double), typeof(ColumnBase), new PropertyMetadata(0d));
        public static readonly DependencyProperty ActualWidthProperty = ActualWidthPropertyKey.DependencyProperty;

        private static DependencyProperty Register(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(ColumnBase), new PropertyMetadata(defaultValue));

        public event PropertyChangedEventHandler PropertyChanged;

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ColumnWidth Width { get => (ColumnWidth)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
        public int VisiblePosition { get => (int)GetValue(VisiblePositionProperty); set => SetValue(VisiblePositionProperty, value); }

        /// <summary>The width given by layout (set by the view as it lays the column out).</summary>
        public double ActualWidth { get => (double)GetValue(ActualWidthProperty); protected internal set => SetValue(ActualWidthPropertyKey, value); }

        public Collection<CellValidationRule> CellValidationRules { get; } = new Collection<CellValidationRule>();

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }
    }

    /// <summary>
    /// Column adds no members to ColumnBase here. Xceed's Column adds its own, such as
    /// DisplayMemberBinding.
    /// </summary>
    public class Column : ColumnBase { }

    public class ColumnCollection : ObservableCollection<ColumnBase>
    {
        public ColumnBase this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
    }

    /// <summary>
    /// Row here is a bare Control with no cells. Xceed's Row holds its Cells.
    /// </summary>
    public class Row : Control { }

    /// <summary>The row of column headers.</summary>
    public class ColumnManagerRow : Row { }

    public class Cell : ContentControl
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(Cell));

        public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
    }
}

namespace Xceed.Wpf.DataGrid.ValidationRules
{
    public class CellValidationContext
    {
        public CellValidationContext(object dataItem, Cell cell)
        {
            DataItem = dataItem;
            Cell = cell;
        }

        public object DataItem { get; }
        public Cell Cell { get; }
    }

    /// <summary>Checks a cell's value, knowing the cell and the row's item.</summary>
    public abstract class CellValidationRule
    {
        public abstract ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context);
    }
}
