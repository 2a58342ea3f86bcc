/*
 * Lets a user rework a column hierarchy as an editable tree of data items and shows that tree
 * flattened in a data grid and a list box. The hierarchy has one level per merged header plus a
 * level of plain columns. The tree lives in m_dataItems, is flattened in pre-order by DataItemList
 * and reaches the grid through m_collectionView; the Prepare and Clear methods rebuild all three
 * whenever the merged headers or the template change. Commands and drag-and-drop edit only the
 * tree through InsertItem, RemoveItem and CreateNewItem, record touched items in a ChangeSet and
 * then call Update, which diffs the flattened list. Grid selection is mirrored onto each item's
 * IsSelected with parent and child cascading, and OnApplyChanges writes the tree back to the real
 * columns before closing.
 */
namespace Xceed.Wpf.DataGrid
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Linq;
  using System.Reflection;
  using System.Security;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Documents;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Threading;
  using Xceed.Utils.Collections;
  using Xceed.Utils.Wpf;
  using Xceed.Utils.Wpf.DragDrop;
  using Xceed.Wpf.DataGrid.Views;

  [TemplatePart( Name = "PART_ListBox", Type = typeof( ListBox ) )]
  [TemplatePart( Name = "PART_MergedColumns", Type = typeof( MergedColumnEditorDataGridControl ) )]
  [TemplatePart( Name = "PART_ComboBox", Type = typeof( ComboBox ) )]
  public sealed class MergedColumnEditorControl : MergedColumnEditorControlBase
  {
    #region RoutedCommand Members
    /// <summary>
    /// Commands for the grid side. Their handlers take their items from the command parameter,
    /// which may be a single data item or any enumerable of them, and widen them to selected
    /// clusters. RemoveColumn is the exception: it reads the grid's SelectedItems and ignores the
    /// parameter.
    /// </summary>
    public static readonly RoutedCommand ShowHideColumn = new RoutedCommand( "ShowHideColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand AddColumn = new RoutedCommand( "AddColumnColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RemoveColumn = new RoutedCommand( "RemoveColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RenameColumn = new RoutedCommand( "RenameColumn", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand MoveColumnUp = new RoutedCommand( "MoveColumnUp", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand MoveColumnDown = new RoutedCommand( "MoveColumnDown", typeof( MergedColumnEditorControl ) );

    /// <summary>
    /// Commands for the list box side. ShowHide and Add use the parameter items as they are,
    /// without cluster grouping; Remove reads m_listBox.SelectedItems, Rename reads
    /// m_listBox.SelectedItem, and CancelEdit reads the SelectedItem of a ListBox sender.
    /// </summary>
    public static readonly RoutedCommand ShowHideColumnFromListBox = new RoutedCommand( "ShowHideColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RemoveColumnFromListBox = new RoutedCommand( "RemoveColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand AddColumnFromListBox = new RoutedCommand( "AddColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand RenameColumnFromListBox = new RoutedCommand( "RenameColumnFromListBox", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand CancelEditFromListBox = new RoutedCommand( "CancelEditFromListBox", typeof( MergedColumnEditorControl ) );
    /// <summary>
    /// ApplyChanges writes the edited tree back to the grid's columns and then closes.
    /// CancelChanges closes without writing anything, because edits only ever touched the editor's
    /// own tree.
    /// </summary>
    public static readonly RoutedCommand ApplyChanges = new RoutedCommand( "ApplyChanges", typeof( MergedColumnEditorControl ) );
    public static readonly RoutedCommand CancelChanges = new RoutedCommand( "CancelChanges", typeof( MergedColumnEditorControl ) );
    #endregion

    /// <summary>
    /// Prefix for the FieldName and Title of merged columns built by CreateNewItem. The counter
    /// value is appended to it, and each deeper level adds .1.
    /// </summary>
    private static readonly string NewMergedColumn = "NewMergedColumn";
    /// <summary>
    /// Static, so the counter is shared by every editor instance in the process. CreateNewItem
    /// increments it before use, so the first name built is NewMergedColumn1 and the level below it
    /// is NewMergedColumn1.1.
    /// </summary>
    private static int NewMergedColumnCount;

    #region AddButtonToolTip Dependency Property

    public object AddButtonToolTip
    {
      get
      {
        return this.GetValue( MergedColumnEditorControl.AddButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.AddButtonToolTipProperty, value );
      }
    }

    public static readonly DependencyProperty AddButtonToolTipProperty =
    DependencyProperty.Register( "AddButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
    new UIPropertyMetadata( "Add a merged column." ) );

    #endregion AddButtonToolTip Dependency Property

    #region CanAddMergedColumns Dependency Property

    /// <summary>
    /// Gates OnCanAddColumn and OnCanAddColumnFromListBox: when false, both report CanExecute false
    /// whatever the selection.
    /// </summary>
    public bool CanAddMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( MergedColumnEditorControl.CanAddMergedColumnsProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CanAddMergedColumnsProperty, value );
      }
    }

    public static readonly DependencyProperty CanAddMergedColumnsProperty =
      DependencyProperty.Register( "CanAddMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( true ) );

    #endregion CanAddMergedColumns Dependency Property

    #region CanRemoveMergedColumns Dependency Property

    /// <summary>
    /// Gates both remove commands in the same way, so when it is false the Delete key gesture does
    /// not execute them either.
    /// </summary>
    public bool CanRemoveMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( MergedColumnEditorControl.CanRemoveMergedColumnsProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CanRemoveMergedColumnsProperty, value );
      }
    }

    public static readonly DependencyProperty CanRemoveMergedColumnsProperty =
      DependencyProperty.Register( "CanRemoveMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( true ) );

    #endregion CanRemoveMergedColumns Dependency Property

    #region CanRenameMergedColumns Dependency Property

    /// <summary>
    /// Gates both rename commands and also the list box double-click rename.
    /// </summary>
    public bool CanRenameMergedColumns
    {
      get
      {
        return ( bool )this.GetValue( MergedColumnEditorControl.CanRenameMergedColumnsProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CanRenameMergedColumnsProperty, value );
      }
    }

    public static readonly DependencyProperty CanRenameMergedColumnsProperty =
      DependencyProperty.Register( "CanRenameMergedColumns", typeof( bool ), typeof( MergedColumnEditorControl ),
       new UIPropertyMetadata( true ) );

    #endregion CanRenameMergedColumns Dependency Property

    #region DeleteButtonToolTip Dependency Property

    public object DeleteButtonToolTip
    {
      get
      {
        return this.GetValue( MergedColumnEditorControl.DeleteButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.DeleteButtonToolTipProperty, value );
      }
    }

    public static readonly DependencyProperty DeleteButtonToolTipProperty =
      DependencyProperty.Register( "DeleteButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Delete the selected merged column(s)." ) );

    #endregion DeleteButtonToolTip Dependency Property

    #region MoveDownButtonToolTip Dependency Property

    public object MoveDownButtonToolTip
    {
      get
      {
        return this.GetValue( MergedColumnEditorControl.MoveDownButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.MoveDownButtonToolTipProperty, value );
      }
    }

    public static readonly DependencyProperty MoveDownButtonToolTipProperty =
      DependencyProperty.Register( "MoveDownButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Move the selected merged column(s) or column(s) down by one position." ) );

    #endregion MoveDownButtonToolTip Dependency Property

    #region MoveUpButtonToolTip Dependency Property

    public object MoveUpButtonToolTip
    {
      get
      {
        return this.GetValue( MergedColumnEditorControl.MoveUpButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.MoveUpButtonToolTipProperty, value );
      }
    }

    public static readonly DependencyProperty MoveUpButtonToolTipProperty =
      DependencyProperty.Register( "MoveUpButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Move the selected merged column(s) or column(s) up by one position." ) );

    #endregion MoveUpButtonToolTip Dependency Property

    #region RemoveMergedColumnsPopupText Dependency Property

    /// <summary>
    /// Message shown by ShowRemovePopup before either remove command deletes anything.
    /// </summary>
    public string RemoveMergedColumnsPopupText
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.RemoveMergedColumnsPopupTextProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.RemoveMergedColumnsPopupTextProperty, value );
      }
    }

    public static readonly DependencyProperty RemoveMergedColumnsPopupTextProperty =
      DependencyProperty.Register( "RemoveMergedColumnsPopupText", typeof( string ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Are you sure you want to remove the selected MergedColumn(s)?" ) );

    #endregion RemoveMergedColumnsPopupText Dependency Property

    #region RenameButtonToolTip Dependency Property

    public object RenameButtonToolTip
    {
      get
      {
        return this.GetValue( MergedColumnEditorControl.RenameButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.RenameButtonToolTipProperty, value );
      }
    }

    public static readonly DependencyProperty RenameButtonToolTipProperty =
      DependencyProperty.Register( "RenameButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Rename the selected merged column." ) );

    #endregion RenameButtonToolTip Dependency Property

    #region SearchText Dependency Property

    public string SearchText
    {
      get
      {
        return ( string )this.GetValue( MergedColumnEditorControl.SearchTextProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.SearchTextProperty, value );
      }
    }

    public static readonly DependencyProperty SearchTextProperty =
      DependencyProperty.Register( "SearchText", typeof( string ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Search" ) );

    #endregion SearchText Dependency Property

    #region VisibleButtonToolTip Dependency Property

    public object VisibleButtonToolTip
    {
      get
      {
        return this.GetValue( MergedColumnEditorControl.VisibleButtonToolTipProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.VisibleButtonToolTipProperty, value );
      }
    }

    public static readonly DependencyProperty VisibleButtonToolTipProperty =
      DependencyProperty.Register( "VisibleButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ),
      new UIPropertyMetadata( "Show or hide the selected merged column(s) or column(s)." ) );

    #endregion VisibleButtonToolTip Dependency Property

    #region OkButtonContent Dependency Property

    public object OkButtonContent
    {
      get
      {
        return ( object )this.GetValue( MergedColumnEditorControl.OkButtonContentProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.OkButtonContentProperty, value );
      }
    }

    public static readonly DependencyProperty OkButtonContentProperty =
      DependencyProperty.Register( "OkButtonContent", typeof( object ),
      typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "OK" ) );

    #endregion OkButtonContent Dependency Property

    #region CancelButtonContent Dependency Property

    public object CancelButtonContent
    {
      get
      {
        return ( object )this.GetValue( MergedColumnEditorControl.CancelButtonContentProperty );
      }
      set
      {
        this.SetValue( MergedColumnEditorControl.CancelButtonContentProperty, value );
      }
    }

    public static readonly DependencyProperty CancelButtonContentProperty =
      DependencyProperty.Register( "CancelButtonContent", typeof( object ),
      typeof( MergedColumnEditorControl ), new UIPropertyMetadata( "Cancel" ) );

    #endregion CancelButtonContent Dependency Property

    /// <summary>
    /// Styles are looked up through a theme key rather than the bare type. The keyboard gestures
    /// are registered once per type: F2 renames and Escape cancels in the list box, and Delete
    /// removes from either view.
    /// </summary>
    static MergedColumnEditorControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MergedColumnEditorControl ),
      new FrameworkPropertyMetadata( new Markup.ThemeKey( typeof( TableflowView ), typeof( MergedColumnEditorControl ) ) ) );

      RenameColumnFromListBox.InputGestures.Add( new KeyGesture( Key.F2, ModifierKeys.None ) );
      CancelEditFromListBox.InputGestures.Add( new KeyGesture( Key.Escape, ModifierKeys.None ) );
      RemoveColumn.InputGestures.Add( new KeyGesture( Key.Delete, ModifierKeys.None ) );
      RemoveColumnFromListBox.InputGestures.Add( new KeyGesture( Key.Delete, ModifierKeys.None ) );
    }

    /// <summary>
    /// Set only while SetFocus moves focus into a cell. OnDataGrid_SelectionChanging cancels every
    /// selection change raised during that window, so focusing a cell for a rename leaves the
    /// selection as it was.
    /// </summary>
    private readonly AutoResetFlag m_inhibitSelectionChanged = AutoResetFlagFactory.Create( false );
    /// <summary>
    /// Set from OnDataGrid_SelectionChanged until the dispatched SynchronizeSelectedItemsWorker
    /// completes. SelectionChanged events caused by that worker's own Add and Remove calls are
    /// therefore ignored instead of being handled again.
    /// </summary>
    private readonly AutoResetFlag m_isSynchronizingSelectedItems = AutoResetFlagFactory.Create( false );

    /// <summary>
    /// Root of the editable tree. After PrepareDataSource its last child is the level-0 orphan
    /// group, whose last child is the next level's orphan group, and so on down the levels.
    /// </summary>
    private readonly MergedColumnEditorTree m_dataItems;
    /// <summary>
    /// Pre-order flattening of m_dataItems. It is rebuilt only by Refresh, so every tree change
    /// must be followed by Update or Refresh before the grid sees it.
    /// </summary>
    private readonly DataItemList m_dataItemsList;
    /// <summary>
    /// View over m_dataItemsList. Its item properties, one per level plus one for the content
    /// column, are added by PrepareCollectionView.
    /// </summary>
    private readonly DataGridCollectionView m_collectionView;
    private MergedColumnEditorDataGridControl m_dataGridControl;
    private DragSourceManagerBase m_dragSourceManager;
    private ListBox m_listBox;
    private ComboBox m_comboBox;
    /// <summary>
    /// Set on every left button press. OnPreviewMouseMove clears it when the press did not start
    /// over a draggable row or list item, so a press that began elsewhere cannot turn into a drag
    /// later.
    /// </summary>
    private bool m_canDrag;

    /// <summary>
    /// Order matters: the tree must exist before DataItemList, whose constructor refreshes from it,
    /// and the list must exist before the collection view built over it. The tree stays empty until
    /// OnMergedHeadersChanged fills it.
    /// </summary>
    public MergedColumnEditorControl()
    {
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.ShowHideColumn, this.OnShowHideColumn, this.OnCanShowHideColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.AddColumn, this.OnAddColumn, this.OnCanAddColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RemoveColumn, this.OnRemoveColumn, this.OnCanRemoveColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RenameColumn, this.OnRenameColumn, this.OnCanRenameColumn ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.MoveColumnUp, this.OnMoveColumnUp, this.OnCanMoveColumnUp ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.MoveColumnDown, this.OnMoveColumnDown, this.OnCanMoveColumnDown ) );

      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.ShowHideColumnFromListBox, this.OnShowHideColumnFromListBox, this.OnCanShowHideColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RemoveColumnFromListBox, this.OnRemoveColumnFromListBox, this.OnCanRemoveColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.AddColumnFromListBox, this.OnAddColumnFromListBox, this.OnCanAddColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.RenameColumnFromListBox, this.OnRenameColumnFromListBox, this.OnCanRenameColumnFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.CancelEditFromListBox, this.OnCancelEditFromListBox, this.OnCanCancelEditFromListBox ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.ApplyChanges, this.OnApplyChanges, this.OnCanApplyChanges ) );
      this.CommandBindings.Add( new CommandBinding( MergedColumnEditorControl.CancelChanges, this.OnCancelChanges, this.OnCanCancelChanges ) );

      m_dataItems = new MergedColumnEditorTree();
      m_dataItemsList = new DataItemList( m_dataItems );
      m_collectionView = new DataGridCollectionView( m_dataItemsList, typeof( MergedColumnEditorDataItem ), false, false );
    }

    /// <summary>
    /// Runs again each time the template is reapplied. The previous parts are unhooked and cleared
    /// before the new ones are fetched, so an old grid does not keep the collection view as its
    /// ItemsSource. Any part may be missing, and every Prepare and Clear call accepts null.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( m_dataGridControl != null )
      {
        m_dataGridControl.SelectionChanged -= this.OnDataGrid_SelectionChanged;
        m_dataGridControl.SelectionChanging -= this.OnDataGrid_SelectionChanging;

        this.ClearDataGridControl( m_dataGridControl );
      }

      m_dataGridControl = this.GetTemplateChild( "PART_MergedColumns" ) as MergedColumnEditorDataGridControl;

      if( m_dataGridControl != null )
      {
        m_dataGridControl.SelectionChanged += this.OnDataGrid_SelectionChanged;
        m_dataGridControl.SelectionChanging += this.OnDataGrid_SelectionChanging;
      }

      if( m_comboBox != null )
      {
        this.ClearComboBox( m_comboBox );
      }

      m_comboBox = this.GetTemplateChild( "PART_ComboBox" ) as ComboBox;

      if( m_listBox != null )
      {
        m_listBox.MouseDoubleClick -= this.OnListBox_MouseDoubleClick;

        this.ClearListBox( m_listBox );
      }

      m_listBox = this.GetTemplateChild( "PART_ListBox" ) as ListBox;

      if( m_listBox != null )
      {
        m_listBox.MouseDoubleClick += this.OnListBox_MouseDoubleClick;
      }

      // The grid is prepared before the combo box because PrepareComboBox reads the grid's
      // VisibleColumns, which come from the columns added here.
      this.PrepareDataGridControl( m_dataGridControl, this.MergedHeaders, m_collectionView );
      this.PrepareComboBox( m_comboBox, m_dataGridControl );
      this.PrepareListBox( m_listBox );
    }

    /// <summary>
    /// Writes DefaultStyleKey only when the view supplies a different key, so an equal key is not
    /// written again.
    /// </summary>
    protected override void PrepareDefaultStyleKey( ViewBase view )
    {
      object defaultStyleKey = view.GetDefaultStyleKey( typeof( MergedColumnEditorControl ) );

      if( object.Equals( DefaultStyleKey, defaultStyleKey ) )
        return;

      DefaultStyleKey = defaultStyleKey;
    }

    /// <summary>
    /// Tears everything down from the consumer side inward (grid, view properties, tree, combo box)
    /// and rebuilds in the opposite order. Clearing the view first matters because
    /// PrepareCollectionView throws when item properties are still present.
    /// </summary>
    protected override void OnMergedHeadersChanged( MergedHeaderCollection oldMergedHeaders, MergedHeaderCollection newMergedHeaders )
    {
      base.OnMergedHeadersChanged( oldMergedHeaders, newMergedHeaders );

      this.ClearDataGridControl( m_dataGridControl );
      this.ClearCollectionView( m_collectionView );
      this.ClearDataSource( m_dataItemsList );
      this.ClearComboBox( m_comboBox );

      this.PrepareDataSource( m_dataItemsList, newMergedHeaders );
      this.PrepareCollectionView( m_collectionView, newMergedHeaders );
      this.PrepareDataGridControl( m_dataGridControl, newMergedHeaders, m_collectionView );
      this.PrepareComboBox( m_comboBox, m_dataGridControl );
    }

    #region Overrides of FrameworkElement

    /// <summary>
    /// Every new press may start a drag again; OnPreviewMouseMove clears the flag when it finds
    /// nothing to drag.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      m_canDrag = true;

      base.OnPreviewMouseLeftButtonDown( e );
    }

    /// <summary>
    /// Drives drag-and-drop from the mouse. While a drag manager exists, each move is forwarded to
    /// it. Otherwise, on a move of a press that may still drag, a draggable element is searched
    /// first among grid rows and then among list box items; the mouse is captured and a
    /// DragDropManager is created and started. Nothing happens while the combo box drop-down is
    /// open or when there is no grid.
    /// </summary>
    protected override void OnPreviewMouseMove( MouseEventArgs e )
    {
      // Skip if the "real" columnchooser isn't initialized.
      if( ( e.LeftButton == MouseButtonState.Pressed ) && ( m_dataGridControl != null ) )
      {
        // Skip if a Combobox is selected and the dropdown is open
        if( m_comboBox == null || m_comboBox.IsDropDownOpen == false )
        {
          if( m_dragSourceManager != null )
          {
            m_dragSourceManager.DragMove( e, true );
            e.Handled = true;
          }
          else if( m_canDrag == true )
          {
            UIElement draggedElement = null;

            if( draggedElement == null )
            {
              // Check the DataRows
              if( m_dataGridControl != null )
              {
                // Maps the visual under the mouse to its row container and then to the bound data
                // item. Any step that returns null leaves item null.
                UIElement containerUnderMouse = MergedColumnEditorControl.GetContainerUnderMouse<UIElement>( m_dataGridControl, e.GetPosition );
                FrameworkElement container = ( containerUnderMouse != null ) ? DataGridControl.GetContainer( containerUnderMouse ) : null;
                MergedColumnEditorDataItem item = ( container != null ) ? m_dataGridControl.GetItemFromContainer( container ) as MergedColumnEditorDataItem : null;

                // Don't allow the drag if the item is null or not movable.
                if( item != null && item.IsMovable == true )
                {
                  // When the container is not a Row, row is null and draggedElement is assigned
                  // that null, so the list box check below gets its turn.
                  Row row = container as Row;

                  // Don't allow the drag if the item container is null or is in a edit state.
                  // Like this instead of if row.IsBeingEdited == false,
                  // because the container could be something else than a row.
                  if( row == null || row.IsBeingEdited == false )
                  {
                    draggedElement = row;
                  }
                }
              }
            }

            if( draggedElement == null )
            {
              // Check the ListBoxItems
              if( m_listBox != null )
              {
                // List box items carry the data item directly as their Content.
                ListBoxItem containerUnderMouse = MergedColumnEditorControl.GetContainerUnderMouse<ListBoxItem>( m_listBox, e.GetPosition );
                MergedColumnEditorDataItem item = ( containerUnderMouse != null ) ? containerUnderMouse.Content as MergedColumnEditorDataItem : null;

                // Don't allow the drag if the item is null or not movable.
                if( item != null && item.IsMovable == true )
                {
                  // Don't allow the drag if the item is in a edit state.
                  if( item.IsEditing == false )
                  {
                    draggedElement = containerUnderMouse;
                  }
                }
              }
            }

            // Drag could continue
            if( draggedElement != null )
            {
              // Capture the mouse, but continue only if it worked.
              if( this.CaptureMouse() )
              {
                // Create an instance of the drag source manager
                if( m_dragSourceManager == null )
                {
                  // Uses the adorner layer of the grid's drag-drop decorator when one is present;
                  // otherwise the manager receives null. The mouse has already been captured at
                  // this point, so later moves and the release arrive here even outside the
                  // control.
                  AdornerLayer adornerLayer = ( m_dataGridControl.DragDropAdornerDecorator != null ) ? m_dataGridControl.DragDropAdornerDecorator.AdornerLayer : null;
                  m_dragSourceManager = new DragDropManager( this, draggedElement, adornerLayer, m_dataGridControl );
                }

                // Start the drag operation
                m_dragSourceManager.DragStart( e );
                e.Handled = true;
              }
            }
            else
            {
              // Nothing draggable was under the mouse, so further moves of this press are ignored
              // until the next left button press.
              m_canDrag = false;
            }
          }
        }
      }

      base.OnPreviewMouseMove( e );
    }

    /// <summary>
    /// The manager drops and is set to null before the capture is released. The LostMouseCapture
    /// raised by ReleaseMouseCapture then finds no manager and does not cancel the drop that just
    /// finished.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonUp( MouseButtonEventArgs e )
    {
      // Continue only if there is a managed drag/drop operation
      if( m_dragSourceManager != null )
      {
        m_dragSourceManager.Drop( e );
        m_dragSourceManager = null;
      }

      // Continue only if there is a captured drag/drop operation
      if( this.IsMouseCaptured )
      {
        this.ReleaseMouseCapture();
        e.Handled = true;
      }

      base.OnPreviewMouseLeftButtonUp( e );
    }

    /// <summary>
    /// Capture is taken when a drag starts, so this runs when capture is lost without a button
    /// release, for instance when another element takes it. An active drag is then cancelled
    /// instead of dropped.
    /// </summary>
    protected override void OnLostMouseCapture( MouseEventArgs e )
    {
      // Cancel the drag first
      if( m_dragSourceManager != null )
      {
        m_dragSourceManager.DragCancel( e );
        m_dragSourceManager = null;
        e.Handled = true;
      }

      base.OnLostMouseCapture( e );
    }
    #endregion

    /// <summary>
    /// Returns a new filtered and sorted list over the flattened tree for one level; a negative
    /// level yields only plain Column items. The returned list refreshes itself whenever the
    /// flattened list changes.
    /// </summary>
    internal IList<MergedColumnEditorDataItem> GetDataSourceForLevel( int level, string criterion )
    {
      return new DataItemLevelList( m_dataItemsList, level, criterion );
    }

    #region Private Methods

    /// <summary>
    /// Reduces items to the roots of their clusters. From each item it climbs through parents while
    /// they stay selected and keeps the topmost one reached. A chain that meets an item already
    /// visited adds nothing, because its root was already counted or passed. Example: merged column
    /// P is selected with selected children A and B, and the input is [A, B]. A climbs A then P and
    /// adds P; B meets P in the set and adds nothing; the result is [P]. An unselected input item
    /// yields nothing.
    /// </summary>
    private static ICollection<MergedColumnEditorDataItem> GetSelectedClusters( IEnumerable<MergedColumnEditorDataItem> items )
    {
      List<MergedColumnEditorDataItem> selectedClusters = new List<MergedColumnEditorDataItem>();

      if( items != null )
      {
        HashSet<MergedColumnEditorDataItem> clusterItems = new HashSet<MergedColumnEditorDataItem>();

        foreach( MergedColumnEditorDataItem item in items )
        {
          // Find the parent cluster for this item
          MergedColumnEditorDataItem parent = null;

          for( MergedColumnEditorDataItem current = item; current != null; current = current.Parent )
          {
            if( current.IsSelected == false )
              break;

            // HashSet.Add returns false for an item already seen, which marks the rest of this
            // chain as already covered.
            if( clusterItems.Add( current ) == false )
            {
              parent = null;
              break;
            }

            parent = current;
          }

          if( parent != null )
          {
            selectedClusters.Add( parent );
          }
        }
      }

      return selectedClusters;
    }

    /// <summary>
    /// Walks the items and all their descendants breadth-first, visiting each item once, and
    /// returns the selected ones in visit order. A null input gives an empty list.
    /// </summary>
    private static ICollection<MergedColumnEditorDataItem> GetSelectedItems( IEnumerable<MergedColumnEditorDataItem> items )
    {
      List<MergedColumnEditorDataItem> selectedItems = new List<MergedColumnEditorDataItem>();

      Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>( items ?? Enumerable.Empty<MergedColumnEditorDataItem>() );
      HashSet<MergedColumnEditorDataItem> set = new HashSet<MergedColumnEditorDataItem>();

      while( queue.Count > 0 )
      {
        MergedColumnEditorDataItem item = queue.Dequeue();
        if( set.Add( item ) == false )
          continue;

        if( item.IsSelected == true )
        {
          selectedItems.Add( item );
        }

        foreach( var child in item.Children )
        {
          queue.Enqueue( child );
        }
      }

      return selectedItems;
    }

    /// <summary>
    /// Normalizes a command parameter. Null gives nothing, a single data item gives itself, and any
    /// other enumerable gives its data items with other elements skipped; anything else gives
    /// nothing. As a lazy iterator it is evaluated again each time it is enumerated.
    /// </summary>
    private static IEnumerable<MergedColumnEditorDataItem> GetDataItems( object parameter )
    {
      if( parameter == null )
        yield break;

      MergedColumnEditorDataItem item = parameter as MergedColumnEditorDataItem;

      if( item != null )
      {
        yield return item;
        yield break;
      }

      IEnumerable items = parameter as IEnumerable;

      if( items == null )
        yield break;

      foreach( object o in items )
      {
        item = o as MergedColumnEditorDataItem;

        if( item == null )
          continue;

        yield return item;
      }
    }

    /// <summary>
    /// These names tie together the item FieldName, the view's item properties and the grid
    /// columns. Level 2 gives Level2, and any negative level gives the content property name used
    /// by the plain-column column.
    /// </summary>
    private static string GetColumnName( int level )
    {
      if( level < 0 )
        return MergedColumnEditorDataItem.ContentPropertyName;

      return string.Format( "Level{0}", level );
    }

    /// <summary>
    /// Prefers the grid's own titles. A negative level uses ColumnTitle, a level inside
    /// MergedColumnTitles uses that entry, and any other level gets a built string such as Level 1.
    /// Without a grid, a negative level falls back to Column Names.
    /// </summary>
    private static object GetColumnTitle( MergedColumnEditorDataGridControl dataGridControl, int level )
    {
      if( level < 0 )
      {
        if( dataGridControl != null )
          return dataGridControl.ColumnTitle;

        return "Column Names";
      }

      if( dataGridControl != null )
      {
        var titles = dataGridControl.MergedColumnTitles;

        if( titles != null && level < titles.Length )
          return titles[ level ];
      }

      return string.Format( "Level {0}", level );
    }

    /// <summary>
    /// Hit-tests at the mouse position relative to element, then climbs the visual tree from the
    /// hit visual's parent until it reaches a T or element itself. The hit visual itself is not
    /// tested, so for T = UIElement the result is the hit visual's parent. The result is null when
    /// nothing is hit or no T lies below element, unless element is itself a T.
    /// </summary>
    private static T GetContainerUnderMouse<T>( UIElement element, Func<IInputElement, Point> getPosition ) where T : DependencyObject
    {
      if( element == null || getPosition == null )
        return default( T );

      Point p = getPosition( element );
      DependencyObject area = element.InputHitTest( p ) as DependencyObject;

      while( ( area != null ) && ( !area.Equals( element ) ) )
      {
        area = VisualTreeHelper.GetParent( area );

        if( area is T )
          break;
      }

      return ( area as T );
    }

    /// <summary>
    /// Builds the tree from scratch, level by level. For header i, its chooser merged columns,
    /// sorted by VisiblePosition, are appended under their parent merged column from an earlier
    /// level, else under the previous level's orphan group, else at the root. An OrphanGroup item
    /// for level i is then appended after them and becomes the owner for level i+1. Plain chooser
    /// columns follow the same rule using the last owner. Example with two headers: root =
    /// [merged0..., Orphan0]; Orphan0 children = [parentless merged1..., Orphan1]; Orphan1 children
    /// = [parentless columns].
    /// </summary>
    private void PrepareDataSource( DataItemList collection, MergedHeaderCollection mergedHeaders )
    {
      if( collection == null )
        return;

      MergedColumnEditorTree items = collection.Source;

      // Maps each source column already placed to its tree node, so that columns of deeper levels
      // can find their parent's node. Add throws if the same column appears twice.
      Dictionary<ColumnBase, IMergedColumnEditorTreeNode> dictionary = new Dictionary<ColumnBase,IMergedColumnEditorTreeNode>();
      IMergedColumnEditorTreeNode ownerNode = null;

      // Add the real merged columns of the control.
      if( mergedHeaders != null )
      {
        for( int i = 0; i < mergedHeaders.Count; i++ )
        {
          MergedHeader header = mergedHeaders[ i ];

          // Get the list of the merged column
          ColumnManagerRowConfiguration rcm = header.MergedColumnManagerRowConfiguration;
          // Reordering is allowed only when the header has a row configuration that permits it; a
          // missing configuration counts as false.
          Boolean allowColumnReorder = ( ( rcm != null ) && ( rcm.AllowColumnReorder ) );

          // Sort the list by VisiblePosition
          IOrderedEnumerable<ColumnBase> mergedColumns = from c in header.ColumnChooserMergedColumns
                                                         orderby c.VisiblePosition
                                                         select c;

          // Create a tree item for the merged column
          MergedColumnEditorDataItem ownerItem = MergedColumnEditorDataItem.CreateForOrphanGroup( MergedColumnEditorControl.GetColumnName( i ), this.Foreground );

          // Fill in the tree from its merged columns
          foreach( ColumnBase column in mergedColumns )
          {
            MergedColumn parentMergedColumn = column.ParentMergedColumn as MergedColumn;

            IMergedColumnEditorTreeNode parentNode = null;
            // A parent that is not a MergedColumn, or one that was not placed at an earlier level,
            // is treated as no parent.
            if( ( parentMergedColumn == null ) || ( dictionary.TryGetValue( parentMergedColumn, out parentNode ) == false ) )
            {
              parentNode = null;
            }

            // Picks the target tree: the parent's children, else the current orphan group's
            // children, else the root.
            MergedColumnEditorTree tree = ( parentNode != null ) ? parentNode.Children : ( ownerNode != null ) ? ownerNode.Children : m_dataItems;

            // Appending after the rightmost node keeps the VisiblePosition order. The fallback to
            // the root covers a GetRightmost that returns null, and an empty tree uses Insert
            // instead.
            IBinaryTreeNode<MergedColumnEditorDataItem> insertionNode = ( tree.Root != null ) ? tree.Root.GetRightmost() ?? tree.Root : null;

            String fieldName = MergedColumnEditorControl.GetColumnName( i );
            MergedColumnEditorDataItem item = MergedColumnEditorDataItem.CreateForMergedColumn( fieldName, column, allowColumnReorder );
            IMergedColumnEditorTreeNode itemnode = ( IMergedColumnEditorTreeNode )( ( insertionNode != null ) ? tree.InsertAfter( item, insertionNode ) : tree.Insert( item ) );

            dictionary.Add( column, itemnode );
          }

          // Add the tree item to its owner or the root of the tree
          MergedColumnEditorTree rootOrOwnerTree = ( ownerNode != null ) ? ownerNode.Children : m_dataItems;

          IBinaryTreeNode<MergedColumnEditorDataItem> ownerInsertionNode = ( rootOrOwnerTree.Root != null ) ? rootOrOwnerTree.Root.GetRightmost() ?? rootOrOwnerTree.Root : null;

          // The new orphan group becomes ownerNode, so the next level's parentless columns land
          // under it.
          ownerNode = ( IMergedColumnEditorTreeNode )( ( ownerInsertionNode != null ) ? rootOrOwnerTree.InsertAfter( ownerItem, ownerInsertionNode ) : rootOrOwnerTree.Insert( ownerItem ) );
        }
      }

      // Add the unselected columns of the control.
      DataGridContext context = DataGridControl.GetDataGridContext( this );

      // Plain columns come from the chooser columns of the context attached to this control.
      // Without a context the tree holds only the merged levels and no visibility is recomputed.
      if( context != null )
      {
        // Get the list of the regular unused column
        ColumnManagerRowConfiguration rcm = context.ColumnManagerRowConfiguration;
        Boolean allowColumnReorder = ( ( rcm != null ) && ( rcm.AllowColumnReorder ) );

        // Sort the list by VisiblePosition
        IOrderedEnumerable<ColumnBase> columnChooserColumns = from c in context.ColumnChooserColumns
                                                              orderby c.VisiblePosition
                                                              select c;

        // Collects items whose parents need their derived visibility recomputed once everything is
        // in place.
        List<MergedColumnEditorDataItem> placeholders = new List<MergedColumnEditorDataItem>();

        foreach( ColumnBase column in columnChooserColumns )
        {
          MergedColumn parentMergedColumn = column.ParentMergedColumn as MergedColumn;

          IMergedColumnEditorTreeNode parentNode = null;
          if( ( parentMergedColumn == null ) || ( dictionary.TryGetValue( parentMergedColumn, out parentNode ) == false ) )
          {
            parentNode = null;
          }

          MergedColumnEditorTree tree = ( parentNode != null ) ? parentNode.Children : ( ownerNode != null ) ? ownerNode.Children : m_dataItems;

          // Get the insertion node, making sure that it's the rightmost node in the binary tree.
          IBinaryTreeNode<MergedColumnEditorDataItem> insertionNode = ( tree.Root != null ) ? tree.Root.GetRightmost() ?? tree.Root : null;

          // Plain columns use the content field name, so they appear in the read-only content
          // column.
          String fieldName = MergedColumnEditorControl.GetColumnName( -1 );
          MergedColumnEditorDataItem item = MergedColumnEditorDataItem.CreateForColumn( fieldName, column, allowColumnReorder );
          if( insertionNode != null )
          {
            tree.InsertAfter( item, insertionNode );
          }
          else
          {
            tree.Insert( item );
          }

          placeholders.Add( item );
        }

        // If the last orphan group received no plain column, a NoColumn insertion point is put
        // into it so the group still has a target for insertions and drops. InsertItem removes
        // that placeholder once a real item lands beside it.
        if( ownerNode != null )
        {
          MergedColumnEditorTree tree = ownerNode.Children;

          // Get the insertion node, making sure that it's the rightmost node in the binary tree.
          IBinaryTreeNode<MergedColumnEditorDataItem> insertionNode = ( tree.Root != null ) ? tree.Root.GetRightmost() ?? tree.Root : null;

          if( insertionNode == null )
          {
            String fieldName = MergedColumnEditorControl.GetColumnName( -1 );
            MergedColumnEditorDataItem item = MergedColumnEditorDataItem.CreateForInsertionPoint( fieldName );

            tree.Insert( item );

            placeholders.Add( item );
          }
        }

        // A parent is visible when any of its children is, and UpdateVisibility carries a change
        // up through the ancestors. After these updates, Refresh diffs the new flattening against
        // the old contents and raises incremental changes.
        foreach( MergedColumnEditorDataItem placeholder in placeholders )
        {
          // Update the logical visibility according to its children.
          UpdateVisibility( placeholder.Parent );
        }
      }

      // Notify of data source update.
      collection.Refresh();
    }

    /// <summary>
    /// Clearing the tree and then refreshing raises removals for every old item, so views see an
    /// empty list before the rebuild.
    /// </summary>
    private void ClearDataSource( DataItemList collection )
    {
      if( collection == null )
        return;

      // Clear the data source
      collection.Source.Clear();

      // Notify of data source update.
      collection.Refresh();
    }

    /// <summary>
    /// Registers one item property per level, named Level0 to LevelN-1, plus one for the content
    /// name, with the additions batched until the deferral ends. Precondition: the view has no item
    /// properties yet, otherwise ArgumentException is thrown, which is why OnMergedHeadersChanged
    /// clears them first. Every descriptor reads the same Content property, whatever name it is
    /// registered under.
    /// </summary>
    private void PrepareCollectionView( DataGridCollectionView collectionView, MergedHeaderCollection mergedHeaders )
    {
      if( collectionView == null )
        return;

      // The collection view must not be already prepared.
      DataGridItemPropertyCollection collection = collectionView.ItemProperties;

      if( collection.Count > 0 )
        throw new ArgumentException( "The collection view is already prepared.", "collectionView" );

      // Defer the collection changed notifications, the collection is not in the collection view yet.
      using( collection.DeferCollectionChanged() )
      {
        // Add a property descriptor for each merged column.
        int count = ( mergedHeaders != null ) ? mergedHeaders.Count : 0;

        for( int i = 0; i < count; i++ )
        {
          ContentPropertyDescriptor propertyDescriptor = new ContentPropertyDescriptor();
          String fieldName = MergedColumnEditorControl.GetColumnName( i );
          DataGridItemProperty itemProperty = new DataGridItemProperty( fieldName, propertyDescriptor );

          collection.Add( itemProperty );
        }

        // Add a property descriptor for the non-merged columns.
        ContentPropertyDescriptor fallbackPropertyDescriptor = new ContentPropertyDescriptor();
        String fallbackFieldName = MergedColumnEditorControl.GetColumnName( -1 );
        DataGridItemProperty fallbackItemProperty = new DataGridItemProperty( fallbackFieldName, fallbackPropertyDescriptor );

        collection.Add( fallbackItemProperty );
      }
    }

    private void ClearCollectionView( DataGridCollectionView collectionView )
    {
      if( collectionView == null )
        return;

      // Clear the property descriptors.
      collectionView.ItemProperties.Clear();
    }

    /// <summary>
    /// Resets the grid's columns, binds the grid to the view, and adds one column per level
    /// followed by the content column, inside one deferred columns update. The field names match
    /// the view's item properties. The level columns stay editable so merged columns can be renamed
    /// in place, while the content column is read-only. A null view leaves the grid with no source
    /// and no columns.
    /// </summary>
    private void PrepareDataGridControl( MergedColumnEditorDataGridControl dataGridControl, MergedHeaderCollection mergedHeaders, DataGridCollectionView collectionView )
    {
      if( dataGridControl == null )
        return;

      // The data grid control must not be already prepared.
      ColumnCollection collection = dataGridControl.Columns;

      if( collection.Count > 0 )
        this.ClearDataGridControl( dataGridControl );

      // Set the data source.
      dataGridControl.ItemsSource = collectionView;

      // Bail out of the no data source is set.
      if( collectionView == null )
        return;

      // Defer the columns update so that all the columns are added at once.
      using( dataGridControl.DeferColumnsUpdate() )
      {
        // Add a column for each merged column.
        int count = ( mergedHeaders != null ) ? mergedHeaders.Count : 0;

        for( int i = 0; i < count; i++ )
        {
          var column = new Xceed.Wpf.DataGrid.Column();
          column.FieldName = MergedColumnEditorControl.GetColumnName( i );
          column.Title = MergedColumnEditorControl.GetColumnTitle( dataGridControl, i );
          column.AllowSort = false;
          column.AllowGroup = false;
          column.AllowAutoFilter = false;
          column.MinWidth = 100;
          column.CellVerticalContentAlignment = VerticalAlignment.Center;
          collection.Add( column );
        }

        // Add a column for the non-merged column names.
        var fallbackColumn = new Xceed.Wpf.DataGrid.Column();
        fallbackColumn.FieldName = MergedColumnEditorControl.GetColumnName( -1 );
        fallbackColumn.Title = MergedColumnEditorControl.GetColumnTitle( dataGridControl, -1 );
        fallbackColumn.ReadOnly = true;
        fallbackColumn.AllowSort = false;
        fallbackColumn.AllowGroup = false;
        fallbackColumn.AllowAutoFilter = false;
        fallbackColumn.MinWidth = 100;
        fallbackColumn.CellVerticalContentAlignment = VerticalAlignment.Center;
        collection.Add( fallbackColumn );
      }
    }

    private void ClearDataGridControl( MergedColumnEditorDataGridControl dataGridControl )
    {
      if( dataGridControl == null )
        return;

      // Clear the column names.
      dataGridControl.Columns.Clear();

      // Remove the data source.
      dataGridControl.ItemsSource = null;
    }

    /// <summary>
    /// Fills the combo box with the grid's visible columns and preselects the last one; without a
    /// grid the list is emptied.
    /// </summary>
    private void PrepareComboBox( ComboBox comboBox, DataGridControl dataGridControl )
    {
      if( comboBox == null )
        return;

      if( dataGridControl != null )
      {
        // Set the items control's item source to the list of visible columns.
        var columns = dataGridControl.VisibleColumns;
        comboBox.ItemsSource = columns;

        // Select the last column.
        comboBox.SelectedItem = columns.LastOrDefault();
      }
      else
      {
        comboBox.ItemsSource = null;
      }
    }

    private void ClearComboBox( ComboBox comboBox )
    {
      if( comboBox == null )
        return;

      comboBox.ItemsSource = null;
    }

    private void PrepareListBox( ListBox listBox )
    {
    }

    private void ClearListBox( ListBox listBox )
    {
    }

    /// <summary>
    /// Posts the worker at Send, the highest dispatcher priority, and returns the operation so that
    /// OnDataGrid_SelectionChanged can release its synchronizing flag when the work completes. A
    /// null list throws at once.
    /// </summary>
    private DispatcherOperation SynchronizeSelectedItems( IList selectedItems )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      return this.Dispatcher.BeginInvoke( new Action(
        delegate
        {
          this.SynchronizeSelectedItemsWorker( selectedItems );
        } ), DispatcherPriority.Send );
    }

    /// <summary>
    /// Repeatedly finds the first flattened item whose IsSelected disagrees with its membership in
    /// selectedItems and fixes it with Add or Remove, until no mismatch remains. Each pass rescans
    /// from the start, so k mismatches cost k scans. Entries in selectedItems that are not in the
    /// flattened list are left alone.
    /// </summary>
    private void SynchronizeSelectedItemsWorker( IList selectedItems )
    {
      if( selectedItems == null )
        throw new ArgumentNullException( "selectedItems" );

      while( true )
      {
        DataItemList dataItemsList = m_dataItemsList;

        MergedColumnEditorDataItem item = dataItemsList.FirstOrDefault(
          delegate( MergedColumnEditorDataItem item2 )
          {
            return item2.IsSelected != selectedItems.Contains( item2 );
          } );

        if( item == null )
          break;

        if( item.IsSelected == true )
        {
          selectedItems.Add( item );
        }
        else
        {
          selectedItems.Remove( item );
        }
      }
    }

    /// <summary>
    /// Turns a grid selection change into item states with cascading. hash collects items to select
    /// and flip collects items to unselect. The current item's subtree goes into one of them first
    /// and keeps its present state; newly selected subtrees then fill hash unless already in flip,
    /// and newly unselected subtrees fill flip unless already in hash. Each flattened item is then
    /// set from hash, from flip, or otherwise from its presence in currentSelectedItems. Example:
    /// selecting merged column P with children A and B selects all three.
    /// </summary>
    private void UpdateItemsSelectionState( IEnumerable<MergedColumnEditorDataItem> newSelectedItems, IEnumerable<MergedColumnEditorDataItem> newUnselectedItems, IEnumerable<MergedColumnEditorDataItem> currentSelectedItems, MergedColumnEditorDataItem currentItem )
    {
      HashSet<MergedColumnEditorDataItem> hash = new HashSet<MergedColumnEditorDataItem>();
      HashSet<MergedColumnEditorDataItem> flip = new HashSet<MergedColumnEditorDataItem>();

      currentSelectedItems = currentSelectedItems ?? Enumerable.Empty<MergedColumnEditorDataItem>();

      // The current item and its children keep their current selection state.
      if( currentItem != null )
      {
        Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>();
        // The current item's subtree joins hash when it is currently selected and flip otherwise,
        // so its state takes priority over both the added and the removed lists.
        HashSet<MergedColumnEditorDataItem> set = ( currentSelectedItems.Contains( currentItem ) ) ? hash : flip;

        queue.Enqueue( currentItem );

        while( queue.Count > 0 )
        {
          MergedColumnEditorDataItem item = queue.Dequeue();
          if( set.Add( item ) == false )
            continue;

          foreach( var child in item.Children )
          {
            queue.Enqueue( child );
          }
        }
      }

      // The newly selected items and their children become selected.
      {
        Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>( newSelectedItems ?? Enumerable.Empty<MergedColumnEditorDataItem>() );

        while( queue.Count > 0 )
        {
          MergedColumnEditorDataItem item = queue.Dequeue();
          // Skipping items in flip keeps the current item's unselected subtree unselected; a
          // failed Add stops shared descendants from being visited again.
          if( flip.Contains( item ) || hash.Add( item ) == false )
            continue;

          foreach( var child in item.Children )
          {
            queue.Enqueue( child );
          }
        }
      }

      // The newly unselected items and their children become unselected.
      {
        Queue<MergedColumnEditorDataItem> queue = new Queue<MergedColumnEditorDataItem>( newUnselectedItems ?? Enumerable.Empty<MergedColumnEditorDataItem>() );

        while( queue.Count > 0 )
        {
          MergedColumnEditorDataItem item = queue.Dequeue();
          // Items already in hash stay selected, so a subtree that was both added and removed ends
          // up selected.
          if( hash.Contains( item ) || flip.Add( item ) == false )
            continue;

          foreach( var child in item.Children )
          {
            queue.Enqueue( child );
          }
        }
      }

      // Update the state of all items.
      foreach( var item in m_dataItemsList )
      {
        if( hash.Contains( item ) )
        {
          item.IsSelected = true;
        }
        else if( flip.Contains( item ) )
        {
          item.IsSelected = false;
        }
        else
        {
          item.IsSelected = currentSelectedItems.Contains( item );
        }
      }

      // Runs after the states are set, so a parent loses its selection when any child is
      // unselected. Example: unselecting A under a selected P also unselects P.
      this.UnselectItemOnUnselectedChild();
    }

    /// <summary>
    /// Returns the view's deferral, or a disposable that does nothing when there is no view, so
    /// callers can use a using block in every case.
    /// </summary>
    private IDisposable DeferRefresh()
    {
      IDisposable disposable = ( m_collectionView != null ) ? m_collectionView.DeferRefresh() : null;
      return disposable ?? new EmptyDisposable();
    }

    private sealed class EmptyDisposable : IDisposable
    {
      #region IDisposable Members

      void IDisposable.Dispose()
      {
      }

      #endregion
    }

    /// <summary>
    /// Sets item and its whole subtree to the given visibility, then recomputes the derived
    /// visibility of its ancestors.
    /// </summary>
    private void ToggleVisibility( MergedColumnEditorDataItem item, bool visible )
    {
      if( item == null )
        return;

      // Update this item and its children.
      this.SetVisibility( item, visible );

      // Update this item's parent.
      this.UpdateVisibility( item.Parent );
    }

    /// <summary>
    /// Recursion stops at any item already at the target value, so that item's descendants are not
    /// visited.
    /// </summary>
    private void SetVisibility( MergedColumnEditorDataItem item, bool visible )
    {
      // Bail out if there is nothing to change.
      if( ( item == null ) || ( item.IsVisible == visible ) )
        return;

      // Set the item's IsVisible.
      item.IsVisible = visible;

      // Update all its children.
      foreach( var child in item.Children )
      {
        this.SetVisibility( child, visible );
      }
    }

    /// <summary>
    /// Derives an item's visibility from its children: visible when at least one child is visible,
    /// hidden when all are hidden or when there are no children. Only an actual change continues to
    /// the parent. Example: hiding the last visible child of M hides M, and M's parent is then
    /// recomputed in turn.
    /// </summary>
    private void UpdateVisibility( MergedColumnEditorDataItem item )
    {
      if( item == null )
        return;

      // If at least one of the children is visible, then the item is visible.
      bool visible = false;

      foreach( var child in item.Children )
      {
        visible = child.IsVisible;

        if( visible == true )
          break;
      }

      // Bail out if there is nothing to change.
      if( ( item == null ) || ( item.IsVisible == visible ) )
        return;

      // Set the item's IsVisible.
      item.IsVisible = visible;

      MergedColumnEditorDataItem parent = item.Parent;

      // Update the item's parent.
      if( parent != null )
        this.UpdateVisibility( parent );
    }

    /// <summary>
    /// Enumerating the root tree yields its top-level items; the recursive overload handles their
    /// descendants.
    /// </summary>
    private void UnselectItemOnUnselectedChild()
    {
      foreach( MergedColumnEditorDataItem item in m_dataItems )
      {
        this.UnselectItemOnUnselectedChild( item );
      }
    }

    /// <summary>
    /// Post-order: children are processed first, so an unselection deep in the tree climbs to the
    /// top in a single pass. Column and NoColumn items are left as they are, but their IsSelected
    /// still counts for their parent. A merged column or orphan group ends unselected when it has
    /// no children or any unselected child; this method never sets an item to selected.
    /// </summary>
    private void UnselectItemOnUnselectedChild( MergedColumnEditorDataItem item )
    {
      // Bail out if there is nothing to change.
      if( item == null )
        return;

      // Skip [ ] Columns. Don't handle phantoms.
      switch( item.DataItemType )
      {
        case MergedColumnEditorDataItemType.Column:
        case MergedColumnEditorDataItemType.NoColumn:
          return;
      }

      // Update the item's children.
      bool unselected = true;

      {
        var children = item.Children;

        if( children != null )
        {
          // An empty child list counts as unselected.
          unselected = ( children.Any() == false );

          foreach( MergedColumnEditorDataItem child in children )
          {
            this.UnselectItemOnUnselectedChild( child );

            if( child.IsSelected == false )
              unselected = true;
          }
        }
      }

      // The item stays selected only if all of its children are selected.
      if( unselected == true )
      {
        item.IsSelected = false;
      }
    }

    /// <summary>
    /// The change set only serves as a trigger. A null or empty set means nothing changed;
    /// otherwise the flattened list is diffed against the tree again inside the view's deferred
    /// refresh, so the grid refreshes once.
    /// </summary>
    private void Update( ChangeSet changeSet )
    {
      if( changeSet == null || changeSet.Items.Count <= 0 )
        return;

      using( this.DeferRefresh() )
      {
        m_dataItemsList.Refresh();
      }
    }

    /// <summary>
    /// Chooses the topmost or bottommost of the given items by grid container index. Items without
    /// a realized container, or with a negative index, are dropped, and when none remain nothing is
    /// scheduled.
    /// </summary>
    private void ScheduleBringItemIntoView( IEnumerable<MergedColumnEditorDataItem> items, bool first )
    {
      if( items == null || m_dataGridControl == null )
        return;

      var selectedItems = items
        .Select( c =>
          new
          {
            item = c,
            container = m_dataGridControl.GetContainerFromItem( c )
          } )
        .Where( c => ( c.container != null ) )
        .Select( c =>
          new
          {
            item = c.item,
            index = m_dataGridControl.GetIndexFromContainer( c.container )
          } )
        .Where( c => ( c.index >= 0 ) )
        .OrderBy( c => c.index )
        .Select( c => c.item );

      this.ScheduleBringItemIntoView( first ? selectedItems.FirstOrDefault() : selectedItems.LastOrDefault() );
    }

    /// <summary>
    /// Posted at Background priority, which runs after pending layout and rendering, so the item's
    /// new position from the preceding Update is in place. The grid is checked again because the
    /// template may have been replaced in the meantime.
    /// </summary>
    private void ScheduleBringItemIntoView( MergedColumnEditorDataItem item )
    {
      if( item == null || m_dataGridControl == null )
        return;

      this.Dispatcher.BeginInvoke( new Action(
        delegate
        {
          if( m_dataGridControl == null )
            return;

          m_dataGridControl.BringItemIntoView( item );
        } ), DispatcherPriority.Background );
    }

    /// <summary>
    /// Same deferral for the list box: once the refreshed items are in place, it selects the item
    /// and focuses the list box.
    /// </summary>
    private void ScheduleListBoxFocus( MergedColumnEditorDataItem item )
    {
      if( item == null || m_listBox == null )
        return;

      this.Dispatcher.BeginInvoke( new Action(
        delegate
        {
          if( m_listBox == null )
            return;

          m_listBox.SelectedItem = item;
          m_listBox.Focus();
        } ), DispatcherPriority.Background );
    }
    
    #region Command Implementations
    /// <summary>
    /// Side of the target item on which an insertion point sits, within the target's own sibling
    /// tree.
    /// </summary>
    private enum RelativeLocation
    {
      Before,
      After
    }

    /// <summary>
    /// A position in the tree, expressed as one side of an existing item. The target is required,
    /// and a null target throws.
    /// </summary>
    private sealed class InsertionPoint
    {
      internal InsertionPoint( MergedColumnEditorDataItem target, RelativeLocation location )
      {
        if( target == null )
          throw new ArgumentNullException( "target" );

        m_target = target;
        m_location = location;
      }

      internal MergedColumnEditorDataItem Target
      {
        get
        {
          return m_target;
        }
      }

      internal RelativeLocation Location
      {
        get
        {
          return m_location;
        }
      }

      private readonly MergedColumnEditorDataItem m_target;
      private readonly RelativeLocation m_location;
    }

    /// <summary>
    /// Collects the items touched by one edit. Nulls are ignored and duplicates collapse, and
    /// Update only checks whether the set is empty.
    /// </summary>
    private sealed class ChangeSet
    {
      internal ICollection<MergedColumnEditorDataItem> Items
      {
        get
        {
          return m_set;
        }
      }

      internal void Add( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return;

        m_set.Add( item );
      }

      internal bool Contains( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return false;

        return m_set.Contains( item );
      }

      private readonly HashSet<MergedColumnEditorDataItem> m_set = new HashSet<MergedColumnEditorDataItem>();
    }

    /// <summary>
    /// Puts a detached Column or MergedColumn into the target's sibling tree, before or after the
    /// target. Preconditions: the item has no node, so a move must remove it first; the target is
    /// linked into a tree; any other item type throws ArgumentException. A NoColumn target is a
    /// placeholder, so it is removed once a real item sits beside it, and both items are recorded
    /// in the change set.
    /// </summary>
    private void InsertItem( MergedColumnEditorDataItem item, InsertionPoint insertionPoint, ChangeSet changeSet )
    {
      // Verify parameters.
      if( item == null )
        throw new ArgumentNullException( "item" );

      if( insertionPoint == null )
        throw new ArgumentNullException( "insertionPoint" );

      switch( item.DataItemType )
      {
        case MergedColumnEditorDataItemType.Column:
        case MergedColumnEditorDataItemType.MergedColumn:
          break;
        default:
          throw new ArgumentException( "The item cannot be added.", "item" );
      }

      IMergedColumnEditorTreeNode itemNode = item.Node;

      if( itemNode != null )
        throw new ArgumentException( "The item is already within a data structure.", "item" );

      MergedColumnEditorDataItem target = insertionPoint.Target;

      if( target == null )
        throw new ArgumentException( "The item cannot be inserted at the target location.", "insertionPoint" );

      IMergedColumnEditorTreeNode targetNode = target.Node;

      if( targetNode == null )
        throw new ArgumentException( "The target location is not linked to a node.", "insertionPoint" );

      IBinaryTree<MergedColumnEditorDataItem> tree = targetNode.Tree;
      if( tree == null )
        throw new ArgumentException( "The target location is not within the data structure.", "insertionPoint" );

      // Make the change.
      switch( insertionPoint.Location )
      {
        case RelativeLocation.Before:
          tree.InsertBefore( item, targetNode );
          break;

        default:
          tree.InsertAfter( item, targetNode );
          break;
      }

      if( changeSet != null )
      {
        changeSet.Add( item );
      }

      // Remove the placeholder that was the target.
      switch( target.DataItemType )
      {
        case MergedColumnEditorDataItemType.NoColumn:
          tree.Remove( targetNode );

          if( changeSet != null )
          {
            changeSet.Add( target );
          }
          break;
      }
    }

    /// <summary>
    /// Unlinks a Column or MergedColumn from its tree. If that empties the tree, an orphan-group
    /// parent receives a NoColumn placeholder, while any other parent is removed recursively; root
    /// items have no parent and leave the root empty. Example: in M0 &gt; M1 &gt; C, with each the
    /// only child, removing C removes M1 and then M0. The parent is read before the removal.
    /// </summary>
    private void RemoveItem( MergedColumnEditorDataItem item, ChangeSet changeSet )
    {
      // Verify parameters.
      if( item == null )
        throw new ArgumentNullException( "item" );

      switch( item.DataItemType )
      {
        case MergedColumnEditorDataItemType.Column:
        case MergedColumnEditorDataItemType.MergedColumn:
          break;
        default:
          throw new ArgumentException( "The item cannot be removed.", "item" );
      }

      IMergedColumnEditorTreeNode itemNode = item.Node;

      if( itemNode == null )
        throw new ArgumentException( "The item is not linked to a node.", "item" );

      IBinaryTree<MergedColumnEditorDataItem> tree = itemNode.Tree;
      if( tree == null )
        throw new ArgumentException( "The item is not within the data structure.", "item" );

      MergedColumnEditorDataItem parent = item.Parent;

      // Make the change
      tree.Remove( itemNode );

      // Notify the removal.
      if( changeSet != null )
      {
        changeSet.Add( item );
      }

      // Add a noncolumn if it is an orphan, otherwise remove the emptied parent.
      if( ( tree.Root == null ) && ( parent != null ) )
      {
        switch( parent.DataItemType )
        {
          case MergedColumnEditorDataItemType.OrphanGroup:

            MergedColumnEditorDataItem noncolumn = MergedColumnEditorDataItem.CreateForInsertionPoint( MergedColumnEditorControl.GetColumnName( -1 ) );
            tree.Insert( noncolumn );

            if( changeSet != null )
            {
              changeSet.Add( noncolumn );
            }
            break;

          default:

            this.RemoveItem( parent, changeSet );
            break;
        }
      }
    }

    /// <summary>
    /// Validates both the item and the target before anything changes, so a bad target throws
    /// without the item having been removed. It then moves the item with RemoveItem followed by
    /// InsertItem, which may cascade-remove parents that become empty.
    /// </summary>
    private void MoveItem( MergedColumnEditorDataItem item, InsertionPoint insertionPoint, ChangeSet changeSet )
    {
      // Verify parameters.
      if( item == null )
        throw new ArgumentNullException( "item" );

      switch( item.DataItemType )
      {
        case MergedColumnEditorDataItemType.Column:
        case MergedColumnEditorDataItemType.MergedColumn:
          break;
        default:
          throw new ArgumentException( "The item cannot be moved.", "item" );
      }

      IMergedColumnEditorTreeNode itemNode = item.Node;

      if( itemNode == null )
        throw new ArgumentException( "The item is not linked to a node.", "item" );

      IBinaryTree<MergedColumnEditorDataItem> tree = itemNode.Tree;

      if( tree == null )
        throw new ArgumentException( "The item is not within the data structure.", "item" );

      if( insertionPoint == null )
        throw new ArgumentNullException( "insertionPoint" );

      MergedColumnEditorDataItem target = insertionPoint.Target;

      if( target == item )
        throw new ArgumentException( "The target location cannot be the same as the moving item.", "insertionPoint" );

      IMergedColumnEditorTreeNode targetNode = target.Node;

      if( targetNode == null )
        throw new ArgumentException( "The target location is not linked to a node.", "insertionPoint" );

      IBinaryTree<MergedColumnEditorDataItem> targetTree = targetNode.Tree;

      if( targetTree == null )
        throw new ArgumentException( "The target location is not within the data structure.", "insertionPoint" );

      // Make the change.
      this.RemoveItem( item, changeSet );
      this.InsertItem( item, insertionPoint, changeSet );
    }

    /// <summary>
    /// Creates a chain of new merged columns from the target's depth down to the last header level,
    /// plus a NoColumn placeholder at the bottom, and returns the topmost one. The first column is
    /// placed before or after the target, and each deeper one becomes the only child of the one
    /// above. When the target's depth is not below the header count, it returns null without
    /// touching the counter. Example: with two headers, target depth 0 and counter now 3, it
    /// creates NewMergedColumn3 at level 0, NewMergedColumn3.1 under it at level 1, then a
    /// placeholder.
    /// </summary>
    private MergedColumnEditorDataItem CreateNewItem( InsertionPoint insertionPoint, ChangeSet changeSet )
    {
      // Verify parameters.
      if( insertionPoint == null )
        throw new ArgumentNullException( "insertionPoint" );

      MergedColumnEditorDataItem target = insertionPoint.Target;
      IMergedColumnEditorTreeNode targetNode = target.Node;

      if( targetNode == null )
        throw new ArgumentException( "The target location is not linked to a node.", "insertionPoint" );

      IBinaryTree<MergedColumnEditorDataItem> tree = targetNode.Tree;

      if( tree == null )
        throw new ArgumentException( "The target location is not within the data structure.", "insertionPoint" );

      // Header levels come from the context attached to this control; a control outside any grid
      // context throws InvalidOperationException.
      DataGridContext context = DataGridControl.GetDataGridContext( this );

      if( context == null )
        throw new InvalidOperationException( "The current control's context is unknown." );

      MergedHeaderCollection mergedHeaders = context.MergedHeaders;

      // Bail out if the item's table flow level is too low.
      int depth = target.Depth;
      int count = mergedHeaders.Count;

      if( depth >= count )
        return null;

      // Add a column and placeholders for the missing table flow views.
      MergedColumnEditorDataItem newItem = null;

      IBinaryTree<MergedColumnEditorDataItem> current = tree;
      IMergedColumnEditorTreeNode currentNode = null;
      StringBuilder sb = new StringBuilder( NewMergedColumn );
      sb.Append( ++MergedColumnEditorControl.NewMergedColumnCount );

      // Runs count - depth + 1 times: one merged column for each remaining level, plus one extra
      // pass for the placeholder.
      for( ; depth <= count; depth++ )
      {
        if( depth < count )
        {
          MergedHeader header = mergedHeaders[ depth ];
          ColumnManagerRowConfiguration rcm = header.MergedColumnManagerRowConfiguration;
          Boolean allowColumnReorder = ( ( rcm != null ) && ( rcm.AllowColumnReorder ) );

          var text = sb.ToString();
          MergedColumn group = new MergedColumn() { FieldName = text, Title = text };
          String fieldName = MergedColumnEditorControl.GetColumnName( depth );

          MergedColumnEditorDataItem item = MergedColumnEditorDataItem.CreateForMergedColumn( fieldName, group, allowColumnReorder );

          if( newItem == null )
            newItem = item;

          // currentNode is null only on the first pass, when the new item goes beside the target;
          // later items go into the empty child tree of the previous one.
          if( currentNode != null )
          {
            currentNode = current.Insert( item ) as IMergedColumnEditorTreeNode;
          }
          else
          {
            currentNode = ( ( insertionPoint.Location == RelativeLocation.Before ) ? current.InsertBefore( item, targetNode ) : current.InsertAfter( item, targetNode ) ) as IMergedColumnEditorTreeNode;
          }

          if( changeSet != null )
          {
            changeSet.Add( item );
          }
        }
        else
        {
          String fieldName = MergedColumnEditorControl.GetColumnName( -1 );
          MergedColumnEditorDataItem item = MergedColumnEditorDataItem.CreateForInsertionPoint( fieldName );
          currentNode = current.Insert( item ) as IMergedColumnEditorTreeNode;

          if( changeSet != null )
          {
            changeSet.Add( item );
          }
        }

        // Descends into the new node's children for the next pass.
        current = currentNode.Children;

        // Each level appends .1, so titles read NewMergedColumn3, NewMergedColumn3.1,
        // NewMergedColumn3.1.1.
        sb.Append( ".1" );
      }

      // Return the newly created item at the original depth.
      return newItem;
    }

    /// <summary>
    /// Deletes a cluster but keeps its columns. Movable children (Column or MergedColumn) are
    /// moved, in order, to the orphan location that GetOrphanInsertionLocation finds for the item's
    /// depth, each one after the previously moved child. When every child moves, the last move
    /// empties the item's tree and RemoveItem's cascade removes the item itself, which is why
    /// deleted stays false. When another child type is present, the item is removed explicitly. An
    /// item without children is removed directly.
    /// </summary>
    private void DeleteItem( MergedColumnEditorDataItem item, ChangeSet changeSet )
    {
      // Verify parameters.
      if( item == null )
        throw new ArgumentNullException( "item" );

      // Computed once from the item's depth; each later child is chained after the child moved
      // before it. A null location makes MoveItem throw ArgumentNullException before anything is
      // removed.
      InsertionPoint location = this.GetOrphanInsertionLocation( item.Depth );

      List<MergedColumnEditorDataItem> children = item.Children.ToList();

      bool deleted = true;

      if( children.Count > 0 )
      {
        deleted = false;

        foreach( var child in children )
        {
          if( child.DataItemType == MergedColumnEditorDataItemType.Column ||
            child.DataItemType == MergedColumnEditorDataItemType.MergedColumn )
          {
            this.MoveItem( child, location, changeSet );
            location = new InsertionPoint( child, RelativeLocation.After );
          }
          else
          {
            deleted = true;
          }
        }
      }

      if( deleted == true )
      {
        this.RemoveItem( item, changeSet );
      }
    }

    /// <summary>
    /// Starts an in-place rename. The item enters edit mode, the first TextBox inside the container
    /// gets focus, and focus and key handlers are hooked so the edit ends on a focus change, on
    /// Return or on Escape. EndRenameListBoxItem and CancelRenameListBoxItem unhook them.
    /// </summary>
    private void BeginRenameListBoxItem( ListBoxItem listBoxItem )
    {
      if( listBoxItem == null )
        return;

      MergedColumnEditorDataItem item = listBoxItem.Content as MergedColumnEditorDataItem;
      if( item == null )
        return;

      item.BeginEdit();

      TextBox text = TreeHelper.FindChild<TextBox>( listBoxItem );

      if( text != null )
      {
        text.Focus();
      }

      listBoxItem.IsKeyboardFocusWithinChanged += this.ListBoxItem_IsKeyboardFocusWithinChanged;
      listBoxItem.KeyDown += this.ListBoxItem_KeyDown;
    }

    /// <summary>
    /// Unhooks before committing, so each rename is ended at most once through these handlers, and
    /// then calls EndEdit.
    /// </summary>
    private void EndRenameListBoxItem( ListBoxItem listBoxItem )
    {
      if( listBoxItem == null )
        return;

      // Stop handling changes.
      listBoxItem.IsKeyboardFocusWithinChanged -= this.ListBoxItem_IsKeyboardFocusWithinChanged;
      listBoxItem.KeyDown -= this.ListBoxItem_KeyDown;

      MergedColumnEditorDataItem item = listBoxItem.Content as MergedColumnEditorDataItem;
      if( item == null )
        return;

      item.EndEdit();
    }

    /// <summary>
    /// Unhooks the same handlers as EndRenameListBoxItem, then calls CancelEdit instead of EndEdit.
    /// </summary>
    private void CancelRenameListBoxItem( ListBoxItem listBoxItem )
    {
      if( listBoxItem == null )
        return;

      // Stop handling changes.
      listBoxItem.IsKeyboardFocusWithinChanged -= this.ListBoxItem_IsKeyboardFocusWithinChanged;
      listBoxItem.KeyDown -= this.ListBoxItem_KeyDown;

      MergedColumnEditorDataItem item = listBoxItem.Content as MergedColumnEditorDataItem;
      if( item == null )
        return;

      item.CancelEdit();
    }

    /// <summary>
    /// Finds where a child of a deleted item at the given depth should go. It follows the chain of
    /// orphan groups down from the root depth + 1 times, each time through the rightmost node,
    /// which must be an OrphanGroup or NoColumn or the search returns null. In the tree it reaches,
    /// it returns Before the first item not marked FirstUndraggable, or After the last item when
    /// all of them are. Example: depth 0 goes from the root into Orphan0's children and picks
    /// Before their first draggable item.
    /// </summary>
    private InsertionPoint GetOrphanInsertionLocation( int depth )
    {
      MergedColumnEditorTree tree = m_dataItems;

      for( int i = depth + 1; i >= 0; i-- )
      {
        IBinaryTreeNode<MergedColumnEditorDataItem> root = ( tree != null ) ? tree.Root : null;

        if( root == null )
          break;

        if( i == 0 )
        {
          IBinaryTreeNode<MergedColumnEditorDataItem> node = root.GetLeftmost() ?? root;

          // Leading FirstUndraggable items stay at the front, so the insertion happens after them.
          while( node.Value.DraggableStatus == ColumnDraggableStatus.FirstUndraggable )
          {
            IBinaryTreeNode<MergedColumnEditorDataItem> next = node.GetNext();
            if( next == null )
              return new InsertionPoint( node.Value, RelativeLocation.After );

            node = next;
          }

          return new InsertionPoint( node.Value, RelativeLocation.Before );
        }

        IMergedColumnEditorTreeNode leaf = ( root.GetRightmost() ?? root ) as IMergedColumnEditorTreeNode;

        switch( leaf.Value.DataItemType )
        {
          case MergedColumnEditorDataItemType.OrphanGroup:
          case MergedColumnEditorDataItemType.NoColumn:
            break;
          default:
            return null;
        }

        tree = leaf.Children;
      }

      return null;
    }

    private Row GetDataGridRowForItem( MergedColumnEditorDataItem item )
    {
      if( ( item == null ) || ( m_dataGridControl == null ) )
        return null;

      DependencyObject container = m_dataGridControl.GetContainerFromItem( item );
      return ( container as Row );
    }

    /// <summary>
    /// Finds the cell in the item's row whose FieldName equals the item's FieldName, searching
    /// BindedCells when the row uses a VirtualizingCellCollection. It returns null when the item
    /// has no field name or its row is not realized.
    /// </summary>
    private Cell GetDataGridCellForItem( MergedColumnEditorDataItem item )
    {
      string fieldName = ( item != null ) ? item.FieldName : null;
      if( string.IsNullOrEmpty( fieldName ) )
        return null;

      Row containingRow = GetDataGridRowForItem( item );
      if( containingRow == null )
        return null;

      var cells = containingRow.Cells as VirtualizingCellCollection;
      var bindedCells = ( cells != null ) ? cells.BindedCells : containingRow.Cells;

      return bindedCells.FirstOrDefault( cell => cell.FieldName == fieldName );
    }

    /// <summary>
    /// The flag is held while the cell takes focus, so OnDataGrid_SelectionChanging cancels any
    /// selection change raised meanwhile. The flag resets when the using block ends.
    /// </summary>
    private void SetFocus( Cell cell )
    {
      if( cell == null )
        return;

      // Give focus without publishing the selection change.
      using( m_inhibitSelectionChanged.Set() )
      {
        cell.Focus();
      }
    }

    private MessageBoxResult ShowRemovePopup()
    {
      // Yes/No box that defaults to No; callers go on only when the result is Yes.
      return MessageBox.Show( this.RemoveMergedColumnsPopupText, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.No );
    }

    private void SetDropCursor( bool canDrop )
    {
      // Any non-null override cursor also serves as the cannot-drop marker read by
      // IsCannotDropCursorSet, and ResetDropCursor clears it when the drag ends.
      Mouse.OverrideCursor = ( canDrop == true ) ? null : Cursors.No;
    }

    private void ResetDropCursor()
    {
      Mouse.OverrideCursor = null;
    }

    private bool IsCannotDropCursorSet()
    {
      return Mouse.OverrideCursor != null;
    }

    /// <summary>
    /// Decides whether an item's visibility may be toggled. A Column always can. A MergedColumn can
    /// only when it has children and every one of them can, checked recursively. Orphan groups and
    /// placeholders cannot. Example: a merged column whose only child is a NoColumn placeholder
    /// cannot be toggled.
    /// </summary>
    private sealed class ToggleVisibilityVerifier
    {
      internal bool CanToggleVisibility( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return false;

        switch( item.DataItemType )
        {
          case MergedColumnEditorDataItemType.Column:
            return true;

          case MergedColumnEditorDataItemType.MergedColumn:

            IMergedColumnEditorTreeNode node = item.Node;
            MergedColumnEditorTree tree = ( node != null ) ? node.Children : null;

            bool visible = false;

            if( tree != null )
            {
              foreach( var child in tree )
              {
                visible = this.CanToggleVisibility( child );
                if( visible == false )
                  break;
              }
            }

            return visible;

          default:
            return false;
        }
      }
    }

    /// <summary>
    /// CanExecute is true only when there is at least one selected cluster and every cluster passes
    /// the verifier; an empty selection leaves it false.
    /// </summary>
    private void OnCanShowHideColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      ToggleVisibilityVerifier verifier = new ToggleVisibilityVerifier();

      bool visible = false;

      // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
      var clusteredItems = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

      foreach( var item in clusteredItems )
      {
        visible = verifier.CanToggleVisibility( item );
        if( visible == false )
          break;
      }

      e.CanExecute = visible;
    }

    private void OnShowHideColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetDataItems( e.Parameter ).ToList();
      var item = items.FirstOrDefault();
      if( item == null )
        return;

      // The new state is the inverse of the first parameter item, not of each cluster, so a mixed
      // selection ends up uniformly shown or uniformly hidden.
      bool visible = !item.IsVisible;

      // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
      var clusteredItems = MergedColumnEditorControl.GetSelectedClusters( items );

      // Toggling whole clusters keeps a selected parent and its children in the same state.
      foreach( var item2 in clusteredItems )
      {
        this.ToggleVisibility( item2, visible );
      }
    }

    private void OnCanShowHideColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      ToggleVisibilityVerifier verifier = new ToggleVisibilityVerifier();

      bool visible = false;

      // The list box variant skips cluster grouping and checks each parameter item as given.
      var clusteredItems = MergedColumnEditorControl.GetDataItems( e.Parameter );

      foreach( var item in clusteredItems )
      {
        visible = verifier.CanToggleVisibility( item );
        if( visible == false )
          break;
      }

      e.CanExecute = visible;
    }

    private void OnShowHideColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetDataItems( e.Parameter ).ToList();
      var item = items.FirstOrDefault();
      if( item == null )
        return;

      bool visible = !item.IsVisible;

      foreach( var item2 in items )
      {
        this.ToggleVisibility( item2, visible );
      }
    }

    /// <summary>
    /// New merged columns can be created beside a MergedColumn or in front of an OrphanGroup.
    /// </summary>
    private sealed class AddColumnVerifier
    {
      internal bool CanAddColumn( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return false;

        switch( item.DataItemType )
        {
          case MergedColumnEditorDataItemType.MergedColumn:
          case MergedColumnEditorDataItemType.OrphanGroup:
            return true;
          default:
            return false;
        }
      }
    }

    private void OnCanAddColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      bool visible = false;

      if( this.CanAddMergedColumns == true )
      {
        AddColumnVerifier verifier = new AddColumnVerifier();

        // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
        var clusteredItems = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

        foreach( var item in clusteredItems )
        {
          visible = verifier.CanAddColumn( item );
          if( visible == false )
            break;
        }
      }

      e.CanExecute = visible;
    }

    /// <summary>
    /// Uses only the first cluster. In front of an orphan group the new column goes before it, so
    /// the group stays the last item of its tree as PrepareDataSource laid it out; beside a merged
    /// column it goes after. A null result from CreateNewItem leaves the change set empty, so
    /// Update and the scroll request then do nothing.
    /// </summary>
    private void OnAddColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );
      if( items == null || items.Count <= 0 )
        return;

      var selectedItem = items.First();
      ChangeSet changeSet = new ChangeSet();

      bool before = ( selectedItem.DataItemType == MergedColumnEditorDataItemType.OrphanGroup );

      InsertionPoint location = new InsertionPoint( selectedItem, before ? RelativeLocation.Before : RelativeLocation.After );
      var newItem = this.CreateNewItem( location, changeSet );

      this.Update( changeSet );

      this.ScheduleBringItemIntoView( newItem );
    }

    private void OnCanAddColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      bool visible = false;

      if( this.CanAddMergedColumns == true )
      {
        AddColumnVerifier verifier = new AddColumnVerifier();

        var items = MergedColumnEditorControl.GetDataItems( e.Parameter );

        foreach( var item in items )
        {
          // Requires Column or MergedColumn and also the verifier's MergedColumn or OrphanGroup,
          // so together only MergedColumn items qualify.
          visible = ( ( item.DataItemType == MergedColumnEditorDataItemType.Column || item.DataItemType == MergedColumnEditorDataItemType.MergedColumn ) && ( verifier.CanAddColumn( item ) == true ) );
          if( visible == false )
            break;
        }
      }

      e.CanExecute = visible;
    }

    private void OnAddColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetDataItems( e.Parameter ).ToList();
      if( items == null || items.Count <= 0 )
        return;

      var selectedItem = items.First();

      // Always inserts after the first item, then focuses the list box on the new item instead of
      // scrolling the grid.
      InsertionPoint location = new InsertionPoint( selectedItem, RelativeLocation.After );
      ChangeSet changeSet = new ChangeSet();
      var newItem = this.CreateNewItem( location, changeSet );

      this.Update( changeSet );

      this.ScheduleListBoxFocus( newItem );
    }

    /// <summary>
    /// Checks that deleting an item can keep all of its columns. The starting item must be a
    /// MergedColumn. Below it, Column children must be movable, NoColumn placeholders are accepted,
    /// and nested merged columns are checked recursively; a merged column with no children passes.
    /// Example: M with children C1 (movable) and C2 (not movable) cannot be removed.
    /// </summary>
    private sealed class RemoveColumnVerifier
    {
      internal bool CanRemoveColumn( MergedColumnEditorDataItem item )
      {
        return this.CanRemoveColumn( item, true );
      }

      private bool CanRemoveColumn( MergedColumnEditorDataItem item, bool startAtItem )
      {
        // Verify parameters.
        if( item == null )
          return false;

        switch( item.DataItemType )
        {
          case MergedColumnEditorDataItemType.Column:
            return ( ( startAtItem == false ) && ( item.IsMovable == true ) );

          case MergedColumnEditorDataItemType.MergedColumn:

            IMergedColumnEditorTreeNode node = item.Node;
            MergedColumnEditorTree tree = ( node != null ) ? node.Children : null;

            bool visible = true;

            if( tree != null )
            {
              foreach( var child in tree )
              {
                visible = this.CanRemoveColumn( child, false );
                if( visible == false )
                  break;
              }
            }

            return visible;

          case MergedColumnEditorDataItemType.NoColumn:
            return ( startAtItem == false );
        }

        return false;
      }
    }

    private void OnCanRemoveColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      bool visible = false;

      // Reads the grid's current selection, grouped into clusters, rather than the command
      // parameter.
      if( ( this.CanRemoveMergedColumns == true ) && ( m_dataGridControl != null ) )
      {
        RemoveColumnVerifier verifier = new RemoveColumnVerifier();

        // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
        var clusteredItems = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( m_dataGridControl.SelectedItems ) );

        foreach( var item in clusteredItems )
        {
          visible = verifier.CanRemoveColumn( item );
          if( visible == false )
            break;
        }
      }

      e.CanExecute = visible;
    }

    private void OnRemoveColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( m_dataGridControl.SelectedItems ) );

      if( items.Count <= 0 )
        return;

      // Bail out if the user opted to cancel the deletion.
      {
        // The confirmation comes before any change, so answering No leaves the tree untouched.
        MessageBoxResult result = this.ShowRemovePopup();

        if( result != MessageBoxResult.Yes )
          return;
      }

      // Delete the selected items.
      ChangeSet changeSet = new ChangeSet();

      // Deletes each cluster separately. Its columns move to the orphan area, and the cluster
      // itself disappears either through RemoveItem's cascade or explicitly.
      foreach( var item in items )
      {
        this.DeleteItem( item, changeSet );
      }

      // Notify of data source update.
      this.Update( changeSet );
    }

    private void OnCanRemoveColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      bool visible = false;

      if( ( this.CanRemoveMergedColumns == true ) && ( m_listBox != null ) )
      {
        RemoveColumnVerifier verifier = new RemoveColumnVerifier();

        // The list box variant checks its selected items as they are, without cluster grouping.
        var items = MergedColumnEditorControl.GetDataItems( m_listBox.SelectedItems );

        foreach( var item in items )
        {
          visible = verifier.CanRemoveColumn( item );
          if( visible == false )
            break;
        }
      }

      e.CanExecute = visible;
    }

    private void OnRemoveColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      if( m_listBox == null )
        return;

      var items = MergedColumnEditorControl.GetDataItems( m_listBox.SelectedItems ).ToList();

      if( items.Count <= 0 )
        return;

      // Bail out if the user opted to cancel the deletion.
      {
        MessageBoxResult result = this.ShowRemovePopup();

        if( result != MessageBoxResult.Yes )
          return;
      }

      // Delete the selected items.
      ChangeSet changeSet = new ChangeSet();

      foreach( var item in items )
      {
        this.DeleteItem( item, changeSet );
      }

      // Notify of data source update.
      this.Update( changeSet );
    }

    /// <summary>
    /// Walks insertion points backwards from an item and returns the first one where the item may
    /// go. Positions are (target, side) pairs. Starting at Before item skips the item's own slot;
    /// starting After another item, as drops do, makes Before that item the first candidate. A
    /// Before position is rejected when its target is FirstUndraggable. An After position is
    /// rejected when its target is LastUndraggable or the item that follows it is FirstUndraggable.
    /// It returns null for a null or non-movable item, or when the walk runs out.
    /// </summary>
    private sealed class MoveColumnPreviousLocator
    {
      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item )
      {
        return this.FindInsertionPoint( item, item );
      }

      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item, MergedColumnEditorDataItem startAt )
      {
        if( item == null || item.IsMovable == false )
          return null;

        InsertionPoint current = new InsertionPoint( startAt, ( item == startAt ) ? RelativeLocation.Before : RelativeLocation.After );

        for( InsertionPoint previous = this.GetPreviousInsertionPoint( current ); previous != null; previous = this.GetPreviousInsertionPoint( previous ) )
        {
          MergedColumnEditorDataItem target = previous.Target;

          switch( previous.Location )
          {
            case RelativeLocation.Before:
              {
                if( target != null && target.DraggableStatus == ColumnDraggableStatus.FirstUndraggable )
                  continue;
              }
              break;

            default:
              {
                var node = target.Node.GetNext();
                MergedColumnEditorDataItem next = ( node != null ) ? node.Value : null;

                if( ( next != null && next.DraggableStatus == ColumnDraggableStatus.FirstUndraggable ) || ( target != null && target.DraggableStatus == ColumnDraggableStatus.LastUndraggable ) )
                  continue;
              }
              break;
          }

          return previous;
        }

        return null;
      }

      /// <summary>
      /// One step backwards. After X becomes Before X, and Before X becomes Before the previous
      /// sibling. At the start of a tree the walk climbs to the owner, moves backwards from it, and
      /// returns After the last child of the first preceding target that has children, which lets
      /// an item cross into the previous group. A tree without an owner, the root, ends the walk
      /// with null.
      /// </summary>
      private InsertionPoint GetPreviousInsertionPoint( InsertionPoint current )
      {
        IMergedColumnEditorTreeNode node = ( current != null ) ? current.Target.Node : null;

        if( node == null )
          return null;

        if( current.Location == RelativeLocation.After )
          return new InsertionPoint( current.Target, RelativeLocation.Before );

        IBinaryTreeNode<MergedColumnEditorDataItem> prev = node.GetPrevious();

        if( prev != null )
          return new InsertionPoint( prev.Value, RelativeLocation.Before );

        MergedColumnEditorTree tree = node.Tree as MergedColumnEditorTree;
        MergedColumnEditorDataItem parent = ( tree != null ) ? tree.Owner : null;

        if( parent != null )
        {
          for( InsertionPoint previousParent = this.GetPreviousInsertionPoint( new InsertionPoint( parent, RelativeLocation.Before ) ); previousParent != null; previousParent = this.GetPreviousInsertionPoint( previousParent ) )
          {
            MergedColumnEditorDataItem item = previousParent.Target;
            IMergedColumnEditorTreeNode ditem = ( item != null ) ? item.Node : null;
            MergedColumnEditorTree dtree = ( ditem != null ) ? ditem.Children : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> droot = ( dtree != null ) ? dtree.Root : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> rightmost = ( droot != null ) ? droot.GetRightmost() ?? droot : null;

            if( rightmost != null )
              return new InsertionPoint( rightmost.Value, RelativeLocation.After );
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Only merged columns can be renamed; plain column names sit in the read-only content column.
    /// </summary>
    private sealed class RenameColumnVerifier
    {
      internal bool CanRenameColumn( MergedColumnEditorDataItem item )
      {
        if( item == null )
          return false;

        switch( item.DataItemType )
        {
          case MergedColumnEditorDataItemType.MergedColumn:
            return true;

          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Every selected cluster must have a valid earlier position; an empty selection disables the
    /// command.
    /// </summary>
    private void OnCanMoveColumnUp( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;
      bool canMoveColumnUp = false;

      MoveColumnPreviousLocator moveColumnPreviousLocator = new MoveColumnPreviousLocator();

      // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

      foreach( var item in items )
      {
        canMoveColumnUp = ( moveColumnPreviousLocator.FindInsertionPoint( item ) != null );
        if( canMoveColumnUp == false )
          break;
      }

      e.CanExecute = canMoveColumnUp;
    }

    private void OnMoveColumnUp( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

      // Order the items from top to bottom by their position in the data source
      // so that moving them up doesn't get blocked because of the order they are looked at.
      items = items.Select( item => new
        {
          item = item,
          index = m_dataItemsList.IndexOf( item )
        } )
        .OrderBy( c => c.index )
        .Select( c => c.item )
        .ToList();

      if( items.Count <= 0 )
        return;

      MoveColumnPreviousLocator locator = new MoveColumnPreviousLocator();
      ChangeSet changeSet = new ChangeSet();

      // Each insertion point is computed after the earlier moves, so adjacent selected items shift
      // together, and an item with no valid position stays where it is. The move is a direct
      // RemoveItem plus InsertItem, skipping MoveItem's extra checks.
      foreach( var item in items )
      {
        var location = locator.FindInsertionPoint( item );
        if( location != null )
        {
          // Move the item.
          this.RemoveItem( item, changeSet );
          this.InsertItem( item, location, changeSet );
        }
      }

      // Notify of data source update.
      this.Update( changeSet );
      // Brings the topmost selected item, including selected descendants, into view.
      this.ScheduleBringItemIntoView( MergedColumnEditorControl.GetSelectedItems( items ), true );
    }

    /// <summary>
    /// Mirror of OnCanMoveColumnUp using MoveColumnNextLocator.
    /// </summary>
    private void OnCanMoveColumnDown( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      bool canMoveColumnDown = false;

      MoveColumnNextLocator moveColumnNextLocator = new MoveColumnNextLocator();

      // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

      foreach( var item in items )
      {
        canMoveColumnDown = ( moveColumnNextLocator.FindInsertionPoint( item ) != null );
        if( canMoveColumnDown == false )
          break;
      }

      e.CanExecute = canMoveColumnDown;
    }

    private void OnMoveColumnDown( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

      // Order the items from bottom to top by their position in the data source
      // so that moving them down doesn't get blocked because of the order they are looked at.
      items = items.Select( item => new
      {
        item = item,
        index = m_dataItemsList.IndexOf( item )
      } )
        .OrderByDescending( c => c.index )
        .Select( c => c.item )
        .ToList();

      if( items.Count <= 0 )
        return;

      MoveColumnNextLocator locator = new MoveColumnNextLocator();
      ChangeSet changeSet = new ChangeSet();

      foreach( var item in items )
      {
        var location = locator.FindInsertionPoint( item );
        if( location != null )
        {
          // Move the item.
          this.RemoveItem( item, changeSet );
          this.InsertItem( item, location, changeSet );
        }
      }

      // Notify of data source update.
      this.Update( changeSet );
      // Brings the bottommost selected item into view after moving down.
      this.ScheduleBringItemIntoView( MergedColumnEditorControl.GetSelectedItems( items ), false );
    }

    /// <summary>
    /// Mirror of MoveColumnPreviousLocator that walks forwards. Starting at After item skips the
    /// item's own slot; starting Before another item, as drops do, makes After that item the first
    /// candidate. The same draggable-status rules reject positions.
    /// </summary>
    private sealed class MoveColumnNextLocator
    {
      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item )
      {
        return this.FindInsertionPoint( item, item );
      }

      internal InsertionPoint FindInsertionPoint( MergedColumnEditorDataItem item, MergedColumnEditorDataItem startAt )
      {
        if( item == null || item.IsMovable == false )
          return null;

        InsertionPoint current = new InsertionPoint( startAt, ( item == startAt ) ? RelativeLocation.After : RelativeLocation.Before );

        for( InsertionPoint next = this.GetNextInsertionPoint( current ); next != null; next = this.GetNextInsertionPoint( next ) )
        {
          MergedColumnEditorDataItem target = next.Target;

          switch( next.Location )
          {
            case RelativeLocation.Before:
              {
                if( target != null && target.DraggableStatus == ColumnDraggableStatus.FirstUndraggable )
                  continue;
              }
              break;

            default:
              {
                var node = target.Node.GetNext();
                MergedColumnEditorDataItem candidate = ( node != null ) ? node.Value : null;

                if( ( candidate != null && candidate.DraggableStatus == ColumnDraggableStatus.FirstUndraggable ) || ( target != null && target.DraggableStatus == ColumnDraggableStatus.LastUndraggable ) )
                  continue;
              }
              break;
          }

          return next;
        }

        return null;
      }

      /// <summary>
      /// One step forwards. Before X becomes After X, and After X becomes After the next sibling.
      /// At the end of a tree the walk climbs to the owner and returns Before the first child of
      /// the first following target that has children, or null at the root.
      /// </summary>
      private InsertionPoint GetNextInsertionPoint( InsertionPoint current )
      {
        IMergedColumnEditorTreeNode node = ( current != null ) ? current.Target.Node : null;

        if( node == null )
          return null;

        if( current.Location == RelativeLocation.Before )
          return new InsertionPoint( current.Target, RelativeLocation.After );

        IBinaryTreeNode<MergedColumnEditorDataItem> next = node.GetNext();

        if( next != null )
          return new InsertionPoint( next.Value, RelativeLocation.After );

        MergedColumnEditorTree tree = node.Tree as MergedColumnEditorTree;
        MergedColumnEditorDataItem parent = ( tree != null ) ? tree.Owner : null;

        if( parent != null )
        {
          for( InsertionPoint nextParent = this.GetNextInsertionPoint( new InsertionPoint( parent, RelativeLocation.After ) ); nextParent != null; nextParent = this.GetNextInsertionPoint( nextParent ) )
          {
            MergedColumnEditorDataItem item = nextParent.Target;
            IMergedColumnEditorTreeNode ditem = ( item != null ) ? item.Node : null;
            MergedColumnEditorTree dtree = ( ditem != null ) ? ditem.Children : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> droot = ( dtree != null ) ? dtree.Root : null;
            IBinaryTreeNode<MergedColumnEditorDataItem> leftmost = ( droot != null ) ? droot.GetLeftmost() ?? droot : null;

            if( leftmost != null )
              return new InsertionPoint( leftmost.Value, RelativeLocation.Before );
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Enabled only for exactly one selected cluster that is a MergedColumn.
    /// </summary>
    private void OnCanRenameColumn( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      bool visible = false;

      if( this.CanRenameMergedColumns == true )
      {
        // We need to find the clusters: Don't want to set the state of only a few children in a cluster.
        var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

        if( items.Count == 1 )
        {
          RenameColumnVerifier verifier = new RenameColumnVerifier();
          visible = verifier.CanRenameColumn( items.Single() );
        }
      }

      e.CanExecute = visible;
    }

    private void OnRenameColumn( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      var items = MergedColumnEditorControl.GetSelectedClusters( MergedColumnEditorControl.GetDataItems( e.Parameter ) );

      if( items.Count <= 0 )
        return;

      // The rename happens in the grid cell of the item's own level; nothing happens when the row
      // is not realized.
      var item = this.GetDataGridCellForItem( items.First() );

      if( item != null )
      {
        // Focus is given with selection changes suppressed, before the cell enters edit mode.
        this.SetFocus( item );
        item.BeginEdit();
      }
    }

    private void OnCanRenameColumnFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      bool visible = false;

      if( ( this.CanRenameMergedColumns == true ) && ( m_listBox != null ) )
      {
        // Uses the list box's single SelectedItem, so exactly one MergedColumn must be selected.
        var items = MergedColumnEditorControl.GetDataItems( m_listBox.SelectedItem ).ToList();

        if( items.Count == 1 )
        {
          var item = items.Single();
          RenameColumnVerifier verifier = new RenameColumnVerifier();
          visible = verifier.CanRenameColumn( item );
        }
      }
      
      e.CanExecute = visible;
    }

    private void OnRenameColumnFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      if( m_listBox == null )
        return;

      var items = MergedColumnEditorControl.GetDataItems( m_listBox.SelectedItem ).ToList();
      
      MergedColumnEditorDataItem item = items.FirstOrDefault();
      if( item == null )
        return;

      // Needs the realized container, because the TextBox to focus lives in its visual tree.
      ListBoxItem container = m_listBox.ItemContainerGenerator.ContainerFromItem( item ) as ListBoxItem;
      if( container == null )
        return;

      this.BeginRenameListBoxItem( container );
    }

    private void OnCanCancelEditFromListBox( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;
      e.CanExecute = true;
    }

    /// <summary>
    /// Acts only when the sender is a ListBox: it cancels the rename of that list box's selected
    /// item and then refocuses the list box on it.
    /// </summary>
    private void OnCancelEditFromListBox( object sender, ExecutedRoutedEventArgs e )
    {
      ListBox listBox = sender as ListBox;
      if( listBox == null )
        return;

      MergedColumnEditorDataItem item = listBox.SelectedItem as MergedColumnEditorDataItem;
      if( item == null )
        return;

      ListBoxItem listBoxItem = listBox.ItemContainerGenerator.ContainerFromItem( item ) as ListBoxItem;

      this.CancelRenameListBoxItem( listBoxItem );
      this.ScheduleListBoxFocus( item );
    }

    private void OnCanApplyChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;
      e.CanExecute = true;
    }

    /// <summary>
    /// Writes the tree back to the real columns inside one deferred update of the column manager.
    /// Existing hierarchy and chooser columns are gathered first. Then, in pre-order so that
    /// parents and earlier siblings are placed first, each item's source column is added to the
    /// header of its depth when it is new, and is moved after its previous sibling's column or
    /// under its owner's column. Chooser columns with no item left in the tree are removed,
    /// visibility and titles are copied from the items, and the fixed column count captured at the
    /// start is restored.
    /// </summary>
    private void OnApplyChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;

      DataGridContext context = DataGridControl.GetDataGridContext( this );
      ColumnHierarchyManager manager = ( context != null ) ? context.ColumnManager : null;
      if( manager == null )
        return;

      using( manager.DeferUpdate() )
      {
        // Remember the fixed column count.
        int fixedColumnCount = manager.GetFixedColumnCount();

        // Remember the hierarchy items and chooser items.
        MergedHeaderCollection mergedHeaders = manager.MergedHeaders;

        // hierarchyItems holds every column already in a header or in the context's columns;
        // chooserItems holds every column listed for the chooser.
        HashSet<ColumnBase> hierarchyItems = new HashSet<ColumnBase>();
        HashSet<ColumnBase> chooserItems = new HashSet<ColumnBase>();

        for( int i = 0; i < mergedHeaders.Count; i++ )
        {
          MergedHeader header = mergedHeaders[ i ];

          foreach( ColumnBase item in header.MergedColumns )
          {
            hierarchyItems.Add( item );
          }

          foreach( ColumnBase item in header.ColumnChooserMergedColumns )
          {
            chooserItems.Add( item );
          }
        }

        foreach( ColumnBase item in context.Columns )
        {
          hierarchyItems.Add( item );
        }

        foreach( ColumnBase item in context.ColumnChooserColumns )
        {
          chooserItems.Add( item );
        }

        // Remove hierarchy items and chooser items and reparent them to their new location.
        // The columns will be put back in the chooser at a later step.
        foreach( MergedColumnEditorDataItem item in m_dataItemsList )
        {
          ColumnBase source = item.SourceColumn;

          // Orphan groups and placeholders carry no source column and are skipped.
          if( source == null )
            continue;

          if( hierarchyItems.Contains( source ) == false )
          {
            // Set the column in the merged header at the specified depth.
            int depth = item.Depth;

            // A new column's depth must index an existing header; any other depth throws
            // DataGridInternalException.
            if( ( depth < 0 ) || ( depth >= mergedHeaders.Count ) )
            {
              throw new DataGridInternalException( "The merged header of a column could not be found.", context.DataGridControl );
            }

            MergedHeader header = mergedHeaders[ depth ];

            header.MergedColumns.Add( source );
          }
          else
          {
            // The column belongs in both collections.
            hierarchyItems.Remove( source );
            // Existing columns are struck from both sets, so chooserItems ends up holding only
            // chooser columns whose items were removed from the tree.
            chooserItems.Remove( source );
          }

          // Reorder the hierarchy item to its position in the tree.
          IMergedColumnEditorTreeNode node = item.Node;
          // A previous sibling anchors the move. The first child of a tree is moved under its
          // owner instead, and a first item at the root is left in place.
          IBinaryTreeNode<MergedColumnEditorDataItem> prev = node.GetPrevious();

          if( prev != null )
          {
            MergedColumnEditorDataItem target = prev.Value;
            ColumnBase targetColumn = target.SourceColumn;

            context.MoveColumnAfter( source, targetColumn );
          }
          else
          {
            MergedColumnEditorDataItem owner = item.Parent;

            if( owner != null )
            {
              ColumnBase ownerColumn = owner.SourceColumn;

              context.MoveColumnUnder( source, ownerColumn );
            }
          }
        }

        // Removed here, after the reordering, so deleted columns leave their containing
        // collections.
        foreach( var chooserColumn in chooserItems )
        {
          ColumnCollection containingCollection = chooserColumn.ContainingCollection;

          if( containingCollection == null )
            continue;

          containingCollection.Remove( chooserColumn );
        }

        // Update column properties.
        foreach( MergedColumnEditorDataItem item in m_dataItemsList )
        {
          ColumnBase source = item.SourceColumn;

          if( source == null )
            continue;

          // Visibility and title come from the edited items; Content holds the title as it stands
          // after any rename.
          source.Visible = item.IsVisible;
          source.Title = item.Content;
        }

        // Restore the fixed column count.
        manager.SetFixedColumnCount( fixedColumnCount );
      }

      // Runs after the using block has disposed the deferred update.
      this.Close();
    }

    private void OnCanCancelChanges( object sender, CanExecuteRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;
      e.CanExecute = true;
    }

    private void OnCancelChanges( object sender, ExecutedRoutedEventArgs e )
    {
      if( e.Handled == true )
        return;

      e.Handled = true;
      // Nothing needs undoing, because edits only changed the editor's own tree.
      this.Close();
    }
    #endregion

    /// <summary>
    /// Updates the drag cursor. A drop is allowed only for a movable dragged item over a grid item
    /// of the same Depth. The dragged item comes from a list box item's Content or a data row's
    /// DataContext. A dragged element without a data item returns early and leaves the cursor as it
    /// was.
    /// </summary>
    private void OnDragMove( Func<IInputElement, Point> getPosition, UIElement draggedElement )
    {
      // Make sure that it is legal to drop the dragged item at the current location.
      bool visible = false;

      // Get the dragged item.
      MergedColumnEditorDataItem item = null;

      {
        ListBoxItem draggedItem = draggedElement as ListBoxItem;

        if( draggedItem != null )
        {
          item = draggedItem.Content as MergedColumnEditorDataItem;
        }
        else
        {
          DataRow draggedRow = draggedElement as DataRow;

          if( draggedRow != null )
          {
            item = draggedRow.DataContext as MergedColumnEditorDataItem;
          }
        }
      }

      if( item == null )
        return;

      // Only certain items can be dragged.
      if( item.IsMovable == true )
      {
        // Get the item at the current location.
        UIElement containerUnderMouse = ( m_dataGridControl != null ) ? GetContainerUnderMouse<UIElement>( m_dataGridControl, getPosition ) : null;
        FrameworkElement container = ( containerUnderMouse != null ) ? DataGridControl.GetContainer( containerUnderMouse ) : null;
        MergedColumnEditorDataItem hoverItem = ( container != null ) ? m_dataGridControl.GetItemFromContainer( container ) as MergedColumnEditorDataItem : null;

        // Only compare items on the same level.
        if( hoverItem != null )
        {
          // Same depth means, for example, that a level-1 column can only be dropped among level-1
          // items.
          visible = ( hoverItem.Depth == item.Depth );
        }
      }

      // Visual feedback to indicate if the drop is possible.
      this.SetDropCursor( visible );
    }

    /// <summary>
    /// Completes a drop. It bails out when the cursor shows cannot-drop, resolves the dragged and
    /// hovered items, and picks the insertion point from which half of the hovered container the
    /// mouse is in. Example: over a row 30 pixels high with the mouse at Y = 10, in the top half,
    /// the item goes before the hovered item if the rules allow, otherwise after it.
    /// </summary>
    private void OnDrop( Func<IInputElement, Point> getPosition, UIElement draggedElement )
    {
      // Verify if it is legal to drop the dragged item at this location.
      if( m_dataGridControl == null || this.IsCannotDropCursorSet() )
        return;

      // Get the dragged item.
      MergedColumnEditorDataItem item = null;

      {
        ListBoxItem draggedItem = draggedElement as ListBoxItem;

        if( draggedItem != null )
        {
          item = draggedItem.Content as MergedColumnEditorDataItem;
        }
        else
        {
          DataRow draggedRow = draggedElement as DataRow;

          if( draggedRow != null )
          {
            item = draggedRow.DataContext as MergedColumnEditorDataItem;
          }
        }
      }

      if( item == null || item.IsMovable == false )
        return;

      // Get the item at the current location.
      UIElement containerUnderMouse = ( m_dataGridControl != null ) ? GetContainerUnderMouse<UIElement>( m_dataGridControl, getPosition ) : null;
      FrameworkElement container = ( containerUnderMouse != null ) ? DataGridControl.GetContainer( containerUnderMouse ) : null;
      MergedColumnEditorDataItem hoverItem = ( container != null ) ? m_dataGridControl.GetItemFromContainer( container ) as MergedColumnEditorDataItem : null;

      if( hoverItem == null )
        return;

      // If the mouse is in the top part of its container, give it the same location.
      // If it is the bottom part, give it the location of the next column.
      InsertionPoint location = null;

      Point p = getPosition( container );
      MoveColumnPreviousLocator previousLocator = new MoveColumnPreviousLocator();
      MoveColumnNextLocator nextLocator = new MoveColumnNextLocator();

      // The preferred side's locator runs first, and the other side's locator is the fallback when
      // the first finds no valid point.
      if( p.Y <= ( container.ActualHeight / 2 ) )
      {
        location = previousLocator.FindInsertionPoint( item, hoverItem ) ?? nextLocator.FindInsertionPoint( item, hoverItem );
      }
      else
      {
        location = nextLocator.FindInsertionPoint( item, hoverItem ) ?? previousLocator.FindInsertionPoint( item, hoverItem );
      }

      if( location == null )
        return;

      // Move the item.
      ChangeSet changeSet = new ChangeSet();

      // Moved with RemoveItem and InsertItem like the move commands; the list is then refreshed
      // and the item scrolled into view.
      this.RemoveItem( item, changeSet );
      this.InsertItem( item, location, changeSet );

      // Notify of data source update.
      this.Update( changeSet );
      this.ScheduleBringItemIntoView( item );
    }

    /// <summary>
    /// Adapts the drag base class to this editor. It adds auto-scrolling of the grid while dragging
    /// near its edges, and forwards moves and drops to the owner for cursor feedback and the tree
    /// change.
    /// </summary>
    private sealed class DragDropManager : DragSourceManagerBase
    {
      private readonly MergedColumnEditorControl m_owner;
      private AutoScrollManager m_autoScrollManager;

      internal DragDropManager( MergedColumnEditorControl owner, UIElement draggedElement, AdornerLayer adorner, DataGridControl dataGridControl )
        : base( draggedElement, adorner, dataGridControl, false )
      {
        m_owner = owner;
      }

      /// <summary>
      /// The auto-scroll manager exists only when the container is a grid with a ScrollViewer; it
      /// scrolls when the mouse is within 40 pixels of an edge.
      /// </summary>
      protected override void OnDragStart( Func<IInputElement, Point> getPosition )
      {
        base.OnDragStart( getPosition );

        m_autoScrollManager = null;

        DataGridControl dataGridControl = this.Container as DataGridControl;

        // Create an instance of the automatic scrolling manager.
        if( ( dataGridControl != null ) && ( dataGridControl.ScrollViewer != null ) )
        {
          m_autoScrollManager = new AutoScrollManager( dataGridControl.ScrollViewer ) { AutoScrollThreshold = 40 };
        }
      }

      /// <summary>
      /// Auto-scroll runs only while the mouse is in a band 40 pixels wide on each side of the
      /// ScrollViewer's edges, inside or outside them. Example: a 200 by 300 viewer gives an outer
      /// rectangle from (-40,-40) to (240,340) and an inner one from (40,40) to (160,260). At
      /// (100,20) it scrolls; at (100,100) and at (100,-60) it stops. keepScroll being true means
      /// stop.
      /// </summary>
      protected override void OnDragMove( Func<IInputElement, Point> getPosition )
      {
        base.OnDragMove( getPosition );

        // The AutoScrollThreshold isn't centered! It's distance from the edge of the element to start scrolling.
        ScrollViewer scrollViewer = m_autoScrollManager.ScrollViewer;

        Point p = getPosition( scrollViewer );
        Double threshold = m_autoScrollManager.AutoScrollThreshold;
        Size size = scrollViewer.RenderSize;

        // Keep scrolling only if the mouse is still within the scroll region.
        bool keepScroll = true;

        Rect rect1 = new Rect( new Point( -threshold, -threshold ), new Point( size.Width + threshold, size.Height + threshold ) );

        if( rect1.Contains( p ) )
        {
          Rect rect2 = new Rect( new Point( threshold, threshold ), new Point( size.Width - threshold, size.Height - threshold ) );

          if( rect2.Contains( p ) == false )
          {
            m_autoScrollManager.Start();
            m_autoScrollManager.HandleMove( getPosition );

            keepScroll = false;
          }
        }

        if( keepScroll == true )
        {
          m_autoScrollManager.Stop();
        }

        // Always forwarded afterwards, so the owner updates the drop cursor on every move.
        m_owner.OnDragMove( getPosition, this.DraggedElement );
      }

      /// <summary>
      /// Stops scrolling and resets the drop cursor when the drag ends, whichever value drop has.
      /// </summary>
      protected override void OnDragEnd( Func<IInputElement, Point> getPosition, bool drop )
      {
        m_autoScrollManager.Stop();
        m_autoScrollManager = null;

        base.OnDragEnd( getPosition, drop );

        m_owner.ResetDropCursor();
      }

      protected override void OnDrop( Func<IInputElement, Point> getPosition )
      {
        base.OnDrop( getPosition );

        // The base handles the drop first, then the owner moves the item in the tree.
        m_owner.OnDrop( getPosition, this.DraggedElement );
      }
    }

    #region DataGridControl Manupulation

    /// <summary>
    /// Cancels every selection change while SetFocus holds the flag.
    /// </summary>
    private void OnDataGrid_SelectionChanging( object sender, DataGridSelectionChangingEventArgs e )
    {
      // Cancel automatic selection changes (like element re-virtualizing or ItemsSource updates).
      e.Cancel = m_inhibitSelectionChanged.IsSet;
    }

    /// <summary>
    /// Turns the grid's selection change into cascaded item states, then pushes those states back
    /// into the grid's SelectedItems. Events raised while a previous push is still pending are
    /// skipped because the flag is set.
    /// </summary>
    private void OnDataGrid_SelectionChanged( object sender, DataGridSelectionChangedEventArgs e )
    {
      DataGridControl dataGridControl = sender as DataGridControl;
      if( dataGridControl == null )
        return;

      var selectionInfos = e.SelectionInfos;
      if( selectionInfos == null )
        return;

      // Is the datagridcontrol selecteditems currently syncing to the collectionview selection
      //  OR the collectionview selection syncing to the datagridcontrol selecteditems?
      if( m_isSynchronizingSelectedItems.IsSet == true )
        return;

      List<MergedColumnEditorDataItem> newAdded = new List<MergedColumnEditorDataItem>();
      List<MergedColumnEditorDataItem> newRemoved = new List<MergedColumnEditorDataItem>();

      foreach( var selectionInfo in selectionInfos )
      {
        foreach( var rem in selectionInfo.RemovedItems )
        {
          MergedColumnEditorDataItem item = rem as MergedColumnEditorDataItem;

          if( item != null )
          {
            newRemoved.Add( item );
          }
        }

        foreach( var add in selectionInfo.AddedItems )
        {
          MergedColumnEditorDataItem item = add as MergedColumnEditorDataItem;

          if( item != null )
          {
            newAdded.Add( item );
          }
        }
      }

      // SelectedItems is wrapped to act as the current selection, and the current item's subtree
      // keeps its state.
      this.UpdateItemsSelectionState( newAdded, newRemoved, new IListWrapper<MergedColumnEditorDataItem>( dataGridControl.SelectedItems ), dataGridControl.CurrentItem as MergedColumnEditorDataItem );

      // The flag is held until the posted worker completes. The captured disposable is set to null
      // after disposing, so Completed releases it only once.
      IDisposable disposable = m_isSynchronizingSelectedItems.Set();
      {
        var result = this.SynchronizeSelectedItems( dataGridControl.SelectedItems );

        result.Completed +=
          delegate( object s, EventArgs args )
          {
            if( disposable != null )
            {
              disposable.Dispose();
              disposable = null;
            }
          };
      }
    }
    #endregion

    #region ListBox Manipulation

    /// <summary>
    /// A double-click renames only when renaming is allowed and the list item under the mouse holds
    /// a MergedColumn; the hit test uses m_listBox whatever the sender.
    /// </summary>
    private void OnListBox_MouseDoubleClick( object sender, MouseButtonEventArgs e )
    {
      ListBox listBox = sender as ListBox;
      if( listBox == null )
        return;

      if( this.CanRenameMergedColumns == false )
        return;

      ListBoxItem listBoxItem = MergedColumnEditorControl.GetContainerUnderMouse<ListBoxItem>( m_listBox, e.GetPosition );
      MergedColumnEditorDataItem item = ( listBoxItem != null ) ? listBoxItem.Content as MergedColumnEditorDataItem : null;

      // Check if the double click should not be managed.
      RenameColumnVerifier verifier = new RenameColumnVerifier();

      if( verifier.CanRenameColumn( item ) == true )
      {
        this.BeginRenameListBoxItem( listBoxItem );
      }
    }

    /// <summary>
    /// Any change of keyboard focus within the item after the rename started commits it.
    /// </summary>
    private void ListBoxItem_IsKeyboardFocusWithinChanged( object sender, DependencyPropertyChangedEventArgs e )
    {
      this.EndRenameListBoxItem( sender as ListBoxItem );
    }

    /// <summary>
    /// Return commits and Escape cancels, and both are marked handled; other keys pass through
    /// untouched.
    /// </summary>
    private void ListBoxItem_KeyDown( object sender, KeyEventArgs e )
    {
      switch( e.Key )
      {
        case Key.Return:
          this.EndRenameListBoxItem( sender as ListBoxItem );
          break;
        case Key.Escape:
          this.CancelRenameListBoxItem( sender as ListBoxItem );
          break;
        default:
          return;
      }

      e.Handled = true;
    }
    #endregion

    /// <summary>
    /// Read-only observable list whose content changes only through Refresh. Refresh diffs the
    /// items from GetItems against the current ones and applies inserts, removals and moves to an
    /// inner ObservableCollection. Its change events are raised again with this list as sender, so
    /// bound views get incremental notifications. Every mutating member throws.
    /// </summary>
    private abstract class DataItemListBase : IList<MergedColumnEditorDataItem>, IList, INotifyCollectionChanged
    {
      protected abstract IEnumerable<MergedColumnEditorDataItem> GetItems();

      private readonly ObservableCollection<MergedColumnEditorDataItem> m_items = new ObservableCollection<MergedColumnEditorDataItem>();

      protected DataItemListBase()
      {
        m_items.CollectionChanged += this.OnItemsCollectionChanged;
      }

      #region IList<MergedColumnEditorDataItem> Members

      public int Count
      {
        get
        {
          return m_items.Count;
        }
      }

      public MergedColumnEditorDataItem this[ int index ]
      {
        get
        {
          return m_items[ index ];
        }
        set
        {
          throw new NotSupportedException();
        }
      }

      public bool IsReadOnly
      {
        get
        {
          return true;
        }
      }

      public event NotifyCollectionChangedEventHandler CollectionChanged;

      public int IndexOf( MergedColumnEditorDataItem item )
      {
        return m_items.IndexOf( item );
      }

      public void Insert( int index, MergedColumnEditorDataItem item )
      {
        throw new NotSupportedException();
      }

      public void RemoveAt( int index )
      {
        throw new NotSupportedException();
      }

      public void Add( MergedColumnEditorDataItem item )
      {
        throw new NotSupportedException();
      }

      public void Clear()
      {
        throw new NotSupportedException();
      }

      public bool Contains( MergedColumnEditorDataItem item )
      {
        return m_items.Contains( item );
      }

      public bool Remove( MergedColumnEditorDataItem item )
      {
        throw new NotSupportedException();
      }

      public void CopyTo( MergedColumnEditorDataItem[] array, int index )
      {
        m_items.CopyTo( array, index );
      }

      public IEnumerator<MergedColumnEditorDataItem> GetEnumerator()
      {
        return m_items.GetEnumerator();
      }

      protected virtual void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
      {
        var handler = this.CollectionChanged;
        if( handler == null )
          return;

        handler( this, e );
      }

      #endregion

      /// <summary>
      /// Two passes turn the old contents into the new sequence, after Diff sorts items into added,
      /// removed and moved sets. The first pass runs only when items were added or removed and
      /// walks both lists together: removed items are deleted, added ones are inserted at the
      /// current position, moved ones are skipped on either side, and any other pair must match.
      /// The second pass puts moved items in order. Any inconsistency throws
      /// DataGridInternalException.
      /// </summary>
      internal void Refresh()
      {
        HashSet<MergedColumnEditorDataItem> addedItems = new HashSet<MergedColumnEditorDataItem>();
        HashSet<MergedColumnEditorDataItem> removedItems = new HashSet<MergedColumnEditorDataItem>();
        HashSet<MergedColumnEditorDataItem> movedItems = new HashSet<MergedColumnEditorDataItem>();

        var source = this.GetItems().ToList();

        m_items.Diff( source, addedItems, removedItems, movedItems );

        // Added or removed items.
        if( addedItems.Count > 0 || removedItems.Count > 0 )
        {
          int target = 0;

          for( int pos = 0; pos < source.Count; )
          {
            if( target < m_items.Count )
            {
              var target2 = m_items[ target ];
              var source2 = source[ pos ];

              if( removedItems.Contains( target2 ) )
              {
                m_items.RemoveAt( target );
                continue;
              }

              if( movedItems.Contains( target2 ) )
              {
                ++target;
                continue;
              }

              if( addedItems.Contains( source2 ) )
              {
                m_items.Insert( target, source2 );
                ++target;
                ++pos;
                continue;
              }

              if( movedItems.Contains( source2 ) )
              {
                ++pos;
                continue;
              }

              if( object.Equals( target2, source2 ) == false )
                throw new DataGridInternalException( "Unexpected item found." );

              ++target;
              ++pos;
            }
            else
            {
              var source2 = source[ pos ];

              if( addedItems.Contains( source2 ) )
              {
                m_items.Insert( target, source2 );
                ++target;
              }
              else
              {
                if( movedItems.Contains( source2 ) == false )
                  throw new DataGridInternalException( "Unexpected item found." );
              }

              ++pos;
            }
          }

          // Old items left over after the new sequence ends must be removed or moved ones;
          // anything else is inconsistent.
          while( target < m_items.Count )
          {
            var target2 = m_items[ target ];

            if( removedItems.Contains( target2 ) )
            {
              m_items.RemoveAt( target );
              continue;
            }

            if( movedItems.Contains( target2 ) )
            {
              ++target;
              continue;
            }

            throw new DataGridInternalException( "Unexpected item found." );
          }
        }

        // Moved items.
        if( movedItems.Count > 0 )
        {
          int target = 0;
          int pos = 0;

          // When old and new differ and the new item is a moved one, it is pulled forward from its
          // later position; otherwise the old item is pushed to the end for a later match.
          // Example: old [A,B,C], new [B,A,C], with Diff marking only A as moved. B is not moved,
          // so A goes to the end, giving [B,C,A]; then A is pulled from index 2 to 1, giving
          // [B,A,C].
          while( target < m_items.Count && pos < source.Count )
          {
            var oldItem = m_items[ target ];
            var newItem = source[ pos ];

            if( object.Equals( oldItem, newItem ) )
            {
              ++target;
              ++pos;
              continue;
            }

            if( movedItems.Contains( newItem ) )
            {
              int oldPos = m_items.IndexOf( newItem );
              // A moved item found at or before target has already been placed.
              if( oldPos <= target )
                throw new DataGridInternalException( "The item to move was not detected earlier." );

              m_items.Move( oldPos, target );
              ++target;
              ++pos;
              continue;
            }

            // Does not advance, so the same position is compared again with the next old item.
            m_items.Move( target, m_items.Count - 1 );
          }
        }
      }

      private void OnItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
      {
        this.OnCollectionChanged( e );
      }

      #region IList Members

      int IList.Add( object value )
      {
        throw new NotSupportedException();
      }

      bool IList.Contains( object value )
      {
        // The cast throws InvalidCastException for a value of any other type.
        return this.Contains( ( MergedColumnEditorDataItem )value );
      }

      int IList.IndexOf( object value )
      {
        return this.IndexOf( ( MergedColumnEditorDataItem )value );
      }

      void IList.Insert( int index, object value )
      {
        throw new NotSupportedException();
      }

      bool IList.IsFixedSize
      {
        get
        {
          return false;
        }
      }

      void IList.Remove( object value )
      {
        throw new NotSupportedException();
      }

      object IList.this[ int index ]
      {
        get
        {
          return this[ index ];
        }
        set
        {
          // Routed through the typed indexer, whose setter throws.
          this[ index ] = ( MergedColumnEditorDataItem )value;
        }
      }

      #endregion

      #region ICollection Members

      void ICollection.CopyTo( Array array, int index )
      {
        ( ( ICollection )m_items ).CopyTo( array, index );
      }

      object ICollection.SyncRoot
      {
        get
        {
          return ( ( IList )m_items ).SyncRoot;
        }
      }

      bool ICollection.IsSynchronized
      {
        get
        {
          return false;
        }
      }

      #endregion

      #region IEnumerable Members

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return ( System.Collections.IEnumerator )this.GetEnumerator();
      }

      #endregion
    }

    /// <summary>
    /// Flattens the tree in pre-order: each item is yielded before its children, and a child tree
    /// is walked completely before the next sibling. A stack of enumerators replaces recursion, and
    /// finished enumerators are disposed. Example: root [M0, O0], with M0 children [C1] and O0
    /// children [X], gives M0, C1, O0, X.
    /// </summary>
    private sealed class DataItemList : DataItemListBase
    {
      protected override IEnumerable<MergedColumnEditorDataItem> GetItems()
      {
        Stack<IEnumerator<MergedColumnEditorDataItem>> enumerators = new Stack<IEnumerator<MergedColumnEditorDataItem>>();
        enumerators.Push( ( ( IEnumerable<MergedColumnEditorDataItem> )m_source ).GetEnumerator() );

        // Walk the whole tree, each item before its children.
        while( enumerators.Count > 0 )
        {
          IEnumerator<MergedColumnEditorDataItem> enumerator = enumerators.Peek();

          if( enumerator.MoveNext() )
          {
            MergedColumnEditorDataItem item = enumerator.Current;

            yield return item;

            enumerators.Push( item.Children.GetEnumerator() );
          }
          else
          {
            enumerators.Pop();
            enumerator.Dispose();
          }
        }
      }

      /// <summary>
      /// Refreshes at once, so the list mirrors whatever the tree holds at construction.
      /// </summary>
      internal DataItemList( MergedColumnEditorTree source )
      {
        if( source == null )
          throw new ArgumentNullException( "source" );

        m_source = source;
        this.Refresh();
      }

      internal MergedColumnEditorTree Source
      {
        get
        {
          return m_source;
        }
      }

      private readonly MergedColumnEditorTree m_source;
    }

    /// <summary>
    /// Filtered, sorted projection of a source list for one level. Only items with string Content
    /// are kept. A non-negative level keeps merged columns and columns of that Depth, and a
    /// negative level keeps plain columns only. A non-empty criterion keeps items whose Content
    /// contains it, ignoring case. Results are ordered by Content, which the filter guarantees is a
    /// string.
    /// </summary>
    private sealed class DataItemLevelList : DataItemListBase, IWeakEventListener
    {
      protected override IEnumerable<MergedColumnEditorDataItem> GetItems()
      {
        IEnumerable<MergedColumnEditorDataItem> items = m_source.Where( item => item.Content is string );

        items = ( m_level >= 0 )
          ? items.Where( item => ( item.DataItemType == MergedColumnEditorDataItemType.MergedColumn || item.DataItemType == MergedColumnEditorDataItemType.Column ) && item.Depth == m_level )
          : items.Where( item => item.DataItemType == MergedColumnEditorDataItemType.Column );

        if( string.IsNullOrEmpty( m_criterion ) == false )
        {
          string match = m_criterion.ToLowerInvariant();
          // Both sides are lower-cased with the invariant culture, so searching for abc matches
          // Column ABC1.
          items = items.Where( item => ( ( string )item.Content ).ToLowerInvariant().Contains( match ) );
        }

        return items.OrderBy( item => item.Content );
      }

      private readonly int m_level;
      private readonly string m_criterion;
      private readonly IList<MergedColumnEditorDataItem> m_source;

      internal DataItemLevelList( IList<MergedColumnEditorDataItem> source, int level, string criterion )
      {
        if( source == null )
          throw new ArgumentNullException( "source" );

        m_source = source;
        m_level = level;
        m_criterion = criterion;
        this.Refresh();

        INotifyCollectionChanged sourceINCC = source as INotifyCollectionChanged;

        if( sourceINCC != null )
        {
          // Subscribes to the source's changes, so the list refreshes whenever the flattened tree
          // does.
          sourceINCC.CollectionChanged += this.OnSourceCollectionChanged;
        }
      }

      private void OnSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
      {
        this.Refresh();
      }

      private void OnItemPropertyChanged( object sender, PropertyChangedEventArgs e )
      {
        MergedColumnEditorDataItem item = sender as MergedColumnEditorDataItem;
        if( item == null )
          return;

        // Refresh the list if the item's Content is set to something else.
        String name = e.PropertyName;

        // An empty property name means all properties changed, so it also triggers a refresh.
        if( string.IsNullOrEmpty( name ) == true || name == MergedColumnEditorDataItem.ContentPropertyName )
        {
          this.Refresh();
        }
      }

      #region IWeakEventListener Members

      /// <summary>
      /// Handles only deliveries from PropertyChangedEventManager; returning false for any other
      /// manager reports the event as not handled.
      /// </summary>
      bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
      {
        if( typeof( PropertyChangedEventManager ) == managerType )
        {
          this.OnItemPropertyChanged( sender, ( PropertyChangedEventArgs )e );
        }
        else
        {
          return false;
        }

        return true;
      }

      #endregion
    }

    /// <summary>
    /// Exposes the data item's Content through reflection under the content name.
    /// PrepareCollectionView registers one instance per field name, so every grid column reads and
    /// writes that same Content property.
    /// </summary>
    private sealed class ContentPropertyDescriptor : PropertyDescriptor
    {
      private readonly PropertyInfo m_propertyInfo;

      internal ContentPropertyDescriptor()
        : base( MergedColumnEditorDataItem.ContentPropertyName, null )
      {
        m_propertyInfo = typeof( MergedColumnEditorDataItem ).GetProperty( MergedColumnEditorDataItem.ContentPropertyName );
      }

      public override Type ComponentType
      {
        get { return m_propertyInfo.DeclaringType; }
      }

      public override bool IsReadOnly
      {
        // Read-only when the Content property has no setter.
        get { return ( m_propertyInfo.CanWrite == false ); }
      }

      public override Type PropertyType
      {
        get { return m_propertyInfo.PropertyType; }
      }

      public override bool CanResetValue( object component )
      {
        // Reset is not supported, and values are never serialized.
        return false;
      }

      public override void ResetValue( object component )
      {
        throw new NotSupportedException();
      }

      public override object GetValue( object component )
      {
        return m_propertyInfo.GetValue( component, null );
      }

      public override void SetValue( object component, object value )
      {
        m_propertyInfo.SetValue( component, value, null );
      }

      public override bool ShouldSerializeValue( object component )
      {
        return false;
      }
    }

    #endregion
  }
}
