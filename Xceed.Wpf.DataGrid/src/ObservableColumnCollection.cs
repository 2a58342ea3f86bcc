/*
 * Keeps columns in two places by FieldName. Columns with a non-empty name go into the base list
 * and into a name dictionary that rejects duplicates. Columns with a null or empty name never
 * enter the list: they sit in a hash set and are watched through weak PropertyChanged listeners.
 * When a watched column gains a name, it leaves the set and is added normally, so it then appears
 * in the list and dictionary. Remove tries the list first, then the set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
  public class ObservableColumnCollection : ContentElementCollection<ColumnBase>, IWeakEventListener
  {
    // items with empty/null field names
    private readonly HashSet<ColumnBase> m_unnamed = new HashSet<ColumnBase>();
    /// <summary>
    /// Maps FieldName to the listed column; OnItemAdding and OnItemRemoving keep it in step with
    /// the base list.
    /// </summary>
    private readonly Dictionary<string, ColumnBase> m_mapping = new Dictionary<string, ColumnBase>();

    public ObservableColumnCollection()
    {
    }

    internal ObservableColumnCollection(ILogicalParent parent)
      : base(parent)
    {
    }

    public ColumnBase this[string fieldName]
    {
      get
      {
        ColumnBase value;

        // Unnamed columns have no key, so this indexer never returns them.
        if (!string.IsNullOrEmpty(fieldName) && m_mapping.TryGetValue(fieldName, out value))
          return value;

        return null;
      }
    }

    public bool Contains(ColumnBase item)
    {
      if (item == null)
        return false;

      var fieldName = item?.FieldName;

      if (string.IsNullOrEmpty(fieldName))
        return m_unnamed.Contains(item);

      ColumnBase actual;
      if (!m_mapping.TryGetValue(fieldName, out actual))
        return false;

      // A different instance that shares the FieldName yields false.
      return ReferenceEquals(item, actual);
    }

    public int IndexOf(ColumnBase item)
    {
      var fieldName = item?.FieldName;
      // Unnamed columns return -1 even when held in the set; Remove relies on this to fall through
      // to the set.
      if (string.IsNullOrEmpty(fieldName) || !m_mapping.ContainsKey(fieldName))
        return -1;

      return base.IndexOf(item);
    }

    public bool Remove(ColumnBase item)
    {
      if (item == null )
        return false;

      var index = IndexOf(item);
      // A negative index means the item is not in the list, so the set is tried; the result is
      // false if the item is in neither.
      if (index < 0)
        return RemoveUnnamedItem(item);

      RemoveAt(index);
      return true;
    }

    protected override void InsertItem(int index, ColumnBase item)
    {
      // The index is ignored for unnamed items and the base list is not touched.
      if (string.IsNullOrEmpty(item.FieldName))
      {
        InsertUnnamedItem(item);
        return;
      }

      base.InsertItem(index, item);
    }

    protected override void ClearItems()
    {
      if(m_unnamed.Count > 0)
      {
        // Listeners are detached before the set is emptied so no rename events arrive for dropped
        // columns.
        foreach (var column in m_unnamed)
        {
          UnregisterUnnamedItem(column);
        }

        m_unnamed.Clear();
      }

      if (m_mapping.Count > 0)
      {
        m_mapping.Clear();
      }

      base.ClearItems();
    }
    
    protected override void SetItem(int index, ColumnBase item)
    {
      var fieldName = item.FieldName;
      if (string.IsNullOrEmpty(fieldName) )
      {
        // The list shrinks by one here: with three listed columns, SetItem(1, unnamedColumn)
        // leaves two in the list and one more in the set.
        if(index < this.Count)
        {
          RemoveAt(index);
        }

        InsertUnnamedItem(item);
        return;
      }

      var existing = base[index];
      // With "A" and "B" listed, setting index 0 to a new "B" throws, while setting it to a new
      // "A" passes.
      if( existing.FieldName != fieldName && m_mapping.ContainsKey(fieldName))
      {
        throw new InvalidOperationException("A column with same field name already exists in collection.");
      }

      base.SetItem(index, item);
    }

    protected override void OnItemAdding(int index, ColumnBase item)
    {
      if (m_mapping.ContainsKey(item.FieldName))
        throw new InvalidOperationException("A column with same field name already exists in collection.");

      m_mapping.Add(item.FieldName, item);
      base.OnItemAdding(index, item);
    }

    protected override void OnItemRemoving(int index, ColumnBase item)
    {
      base.OnItemRemoving(index, item);
      
      // ! DO NOT UNREGISTER. Item can be inserted into another collection
      m_mapping.Remove(item.FieldName);
      
    }

    private void InsertUnnamedItem(ColumnBase item)
    {
      // HashSet.Add returns false for a column already held, so each column gets one listener.
      if (!m_unnamed.Add(item))
        return;

      RegisterUnnamedItem(item);
    }

    private bool RemoveUnnamedItem(ColumnBase item)
    {
      if (!m_unnamed.Remove(item))
        return false;

      UnregisterUnnamedItem(item);
      return true;
    }

    private void RegisterUnnamedItem(ColumnBase item)
    {
      // An empty property name subscribes to changes of every property on the column.
      PropertyChangedEventManager.AddListener(item, this, string.Empty);
    }

    private void UnregisterUnnamedItem(ColumnBase item)
    {
      PropertyChangedEventManager.RemoveListener(item, this, string.Empty);
    }

    private void OnColumnPropertyChanged(ColumnBase column, PropertyChangedEventArgs e)
    {
      var propertyName = e.PropertyName;
      // An empty property name signals that any property may have changed, so it is treated as a
      // possible FieldName change.
      if(string.IsNullOrEmpty(propertyName) || propertyName == ColumnBase.FieldNameProperty.Name)
      {
        var fieldName = column.FieldName;
        if (!string.IsNullOrEmpty(fieldName))
        {
          // RemoveUnnamedItem also detaches the listener. Add then routes the now-named column
          // through InsertItem into the list.
          if(this.RemoveUnnamedItem(column))
          {
            this.Add(column);
          }
        }
      }
    }

    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      return OnReceiveWeakEvent(managerType, sender, e);
    }

    protected virtual bool OnReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      if(managerType == typeof(System.ComponentModel.PropertyChangedEventManager))
      {
        var args = (PropertyChangedEventArgs)e;
        var column = sender as ColumnBase;
        if(column != null)
        {
          OnColumnPropertyChanged(column, args);
        }
      }
      else
      {
        // Returning false tells the weak event manager that the event went unhandled.
        return false;
      }

      return true;
    }
  }
}
