// Stand-in for the Xceed DataGrid collection views (DataGridCollectionViewBase, DataGridCollectionView),
// detail descriptions and CollectionViewGroupExtensions: filtering, sorting, grouping and editing
// come from WPF's ListCollectionView over the source list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    public abstract class DataGridCollectionViewBase : ListCollectionView
    {
        private readonly IEnumerable _source;

        protected DataGridCollectionViewBase(IEnumerable collection, Type itemType)
            : base(collection as IList ?? (collection ?? throw new ArgumentNullException(nameof(collection))).Cast<object>().ToList())
        {
            _source = collection;
            ItemType = itemType
                ?? collection.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0]
                ?? typeof(object);
        }

        /// <summary>The type of the items, given or taken from the source's IEnumerable&lt;T&gt;.</summary>
        public Type ItemType { get; }

        /// <summary>The collection the view was made over.</summary>
        public new IEnumerable SourceCollection => _source;

        /// <summary>The source's items, in source order.</summary>
        public IList SourceItems => (IList)base.SourceCollection;

        public ObservableCollection<DataGridDetailDescription> DetailDescriptions { get; } = new ObservableCollection<DataGridDetailDescription>();

        /// <summary>The distinct values of each field whose values were refreshed.</summary>
        public IDictionary<string, object[]> DistinctValues { get; } = new Dictionary<string, object[]>();

        public void RefreshDistinctValuesForFieldName(string fieldName)
        {
            var property = ItemType.GetProperty(fieldName) ?? throw new ArgumentException("No field " + fieldName + " on " + ItemType.Name + ".", nameof(fieldName));
            DistinctValues[fieldName] = SourceItems.Cast<object>().Where(ItemType.IsInstanceOfType).Select(i => property.GetValue(i)).Distinct().ToArray();
        }
    }

    public class DataGridCollectionView : DataGridCollectionViewBase
    {
        public DataGridCollectionView(IEnumerable collection) : base(collection, null) { }
        public DataGridCollectionView(IEnumerable collection, Type itemType) : base(collection, itemType) { }
    }

    /// <summary>Describes the detail rows of a parent item.</summary>
    public abstract class DataGridDetailDescription
    {
        public string RelationName { get; set; }

        protected abstract IEnumerable GetDetailsForParentItem(DataGridCollectionViewBase parentCollectionView, object parentItem);
    }

    public static class CollectionViewGroupExtensions
    {
        /// <summary>The group's items: subgroups, or data items at the bottom level.</summary>
        public static IList<object> GetItems(this CollectionViewGroup group) => group.Items;
    }
}
