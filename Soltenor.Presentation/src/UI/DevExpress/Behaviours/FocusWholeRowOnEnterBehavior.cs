/*
 * Swaps a grid cell's viewer template for an editor DataTemplate found by resource key, and swaps
 * it back when editing ends. The keyboard and mouse previews each resolve a column and a cell,
 * then call EnterEditMode. EnterEditMode ends any current edit, remembers the cell's
 * ContentControl and its old template, and defers focusing the SegmentEditor until the new
 * template has loaded. ExitEditMode commits with UpdateSegment or undoes with RollbackChanges,
 * then restores the template. Focus leaving the editor also ends the edit with a save, unless
 * focus has moved into a context menu, in which case the edit waits for the menu to close.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Soltenor.Presentation.CustomControls;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours;

/// <summary>
/// Makes Enter activate edit mode on the grid cell in the column flagged with
/// IsEnterTarget. Escape exits the editor without saving; Enter saves and moves
/// to the next row. A single left click on an activatable cell opens editing.
/// </summary>
public class FocusWholeRowOnEnterBehavior : Behavior<GridControl>
{
    /// <summary>
    /// Holds the per-column resource key of the editor template. A non-empty value makes the column
    /// clickable for editing and turns off the index-2 fallback for every column.
    /// </summary>
    public static readonly DependencyProperty EditorTemplateKeyProperty =
        DependencyProperty.RegisterAttached(
            "EditorTemplateKey",
            typeof(string),
            typeof(FocusWholeRowOnEnterBehavior),
            new PropertyMetadata(null));

    /// <summary>
    /// Marks the column that Enter edits; the first marked column in Columns order wins. This flag
    /// alone does not make the column clickable.
    /// </summary>
    public static readonly DependencyProperty IsEnterTargetProperty =
        DependencyProperty.RegisterAttached(
            "IsEnterTarget",
            typeof(bool),
            typeof(FocusWholeRowOnEnterBehavior),
            new PropertyMetadata(false));

    /// <summary>
    /// This key is used when the chosen column has no EditorTemplateKey, which is always the case
    /// for the index-2 fallback column.
    /// </summary>
    private const string FallbackEditorTemplateKey = "SegmentFileViewerTargetEditorTemplate";

    /// <summary>
    /// These three fields hold the single active edit: the ContentControl whose template was
    /// swapped, the template to put back, and the focused editor. All three are null when nothing
    /// is being edited.
    /// </summary>
    private ContentControl? _currentContentControl;
    private DataTemplate? _viewerTemplate;
    private SegmentEditor? _currentEditor;

    public static string? GetEditorTemplateKey(DependencyObject obj)
    {
        return (string?)obj.GetValue(EditorTemplateKeyProperty);
    }

    public static void SetEditorTemplateKey(DependencyObject obj, string? value)
    {
        obj.SetValue(EditorTemplateKeyProperty, value);
    }

    public static bool GetIsEnterTarget(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnterTargetProperty);
    }

    public static void SetIsEnterTarget(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnterTargetProperty, value);
    }

    protected override void OnAttached()
    {
        // Preview events run before the grid's own handling, so setting Handled here keeps Enter
        // and the activating click from reaching the grid.
        AssociatedObject.PreviewKeyDown += PreviewKeyDown;
        AssociatedObject.PreviewMouseLeftButtonDown += PreviewMouseLeftButtonDown;
    }

    protected override void OnDetaching()
    {
        // Ends any edit with a save and restores the viewer template before the handlers are
        // removed.
        ExitEditMode();
        AssociatedObject.PreviewKeyDown -= PreviewKeyDown;
        AssociatedObject.PreviewMouseLeftButtonDown -= PreviewMouseLeftButtonDown;
    }

    private void PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // With any modifier, such as Shift+Enter or Ctrl+Escape, the key is left untouched for the
        // grid or the editor.
        if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
        {
            return;
        }

        // Esc while editing exits without saving.
        if (e.Key == Key.Escape && Keyboard.FocusedElement is SegmentRichTextBox)
        {
            ExitEditMode(save: false);
            AssociatedObject.View.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            e.Handled = true;
            return;
        }

        if (e.Key != Key.Return)
        {
            return;
        }

        if (AssociatedObject.VisibleRowCount == 0)
        {
            return;
        }

        // Takes the first selected row handle, or -1 when nothing is selected; the next check
        // rejects -1.
        var rowHandle = AssociatedObject.GetSelectedRowHandles().DefaultIfEmpty(-1).First();
        if (rowHandle < 0 || !AssociatedObject.IsValidRowHandle(rowHandle))
        {
            return;
        }

        var tableView = AssociatedObject.View as TableView;

        // First Enter during editing saves and exits.
        if (Keyboard.FocusedElement is SegmentRichTextBox)
        {
            ExitEditMode(save: true);
            // Last visible row: return focus to the view so further Enters can re-activate the cell.
            if (tableView != null)
            {
                // Example: for handle 3 with 10 visible rows, focus moves to handle 4. At handle 9
                // this test fails, so the view itself takes focus.
                if (rowHandle < AssociatedObject.VisibleRowCount - 1)
                {
                    tableView.FocusedRowHandle = rowHandle + 1;
                }
                else
                {
                    tableView.Focus();
                }
            }
            e.Handled = true;
            return;
        }

        // First Enter: pick the opt-in column (or col 2 if no column elected).
        var column = ResolveEnterTargetColumn();
        if (column is null)
        {
            return;
        }

        // When the view is not a TableView, the cell is null and Enter falls through unhandled.
        var cell = tableView?.GetCellElementByRowHandleAndColumn(rowHandle, column);
        if (cell is not null)
        {
            EnterEditMode(cell, ResolveTemplateKey(column));
            e.Handled = true;
        }
    }

    private void PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (AssociatedObject.View is not TableView tableView)
        {
            return;
        }

        // Anything other than a row cell fails InRowCell and is left to the grid.
        var hitInfo = tableView.CalcHitInfo(e.GetPosition(tableView));
        if (!hitInfo.InRowCell)
        {
            return;
        }

        if (!IsActivatableColumn(hitInfo.Column))
        {
            return;
        }

        var cell = tableView.GetCellElementByRowHandleAndColumn(hitInfo.RowHandle, hitInfo.Column);
        if (cell is null)
        {
            return;
        }

        // Clicks inside the active editor pass through.
        if (_currentEditor is not null && cell.IsAncestorOf(_currentEditor))
        {
            return;
        }

        EnterEditMode(cell, ResolveTemplateKey(hitInfo.Column));
        // Marking the event handled keeps the grid from processing the activating click itself.
        e.Handled = true;
    }

    /// <summary>
    /// A column is activatable if it is flagged with EditorTemplateKey.
    /// When no column opted in, the column at index 2 is the fallback.
    /// </summary>
    private bool IsActivatableColumn(GridColumn? column)
    {
        if (column is null)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(GetEditorTemplateKey(column)))
        {
            return true;
        }

        // Example: with four columns and no EditorTemplateKey set anywhere, only Columns[2]
        // qualifies; with two columns, no column qualifies.
        return !HasAnyOptInColumn() && AssociatedObject.Columns.Count > 2
            && ReferenceEquals(column, AssociatedObject.Columns[2]);
    }

    private GridColumn? ResolveEnterTargetColumn()
    {
        // An IsEnterTarget column is used even when it has no EditorTemplateKey; its editor then
        // comes from the fallback key.
        var marked = AssociatedObject.Columns.FirstOrDefault(GetIsEnterTarget);
        if (marked is not null)
        {
            return marked;
        }
        // If some column has an EditorTemplateKey but no column is IsEnterTarget, this returns
        // null and Enter starts no edit.
        return !HasAnyOptInColumn() && AssociatedObject.Columns.Count > 2
            ? AssociatedObject.Columns[2]
            : null;
    }

    private string ResolveTemplateKey(GridColumn column)
    {
        var key = GetEditorTemplateKey(column);
        return string.IsNullOrEmpty(key) ? FallbackEditorTemplateKey : key!;
    }

    private bool HasAnyOptInColumn()
    {
        return AssociatedObject.Columns.Any(static c => !string.IsNullOrEmpty(GetEditorTemplateKey(c)));
    }

    private void EnterEditMode(FrameworkElement cell, string editorTemplateKey)
    {
        // Exit any active editor first so the next cell doesn't stack onto a dirty editor.
        ExitEditMode(save: true);

        // Takes the first ContentControl found in a depth-first walk of the cell's visual tree;
        // that control's template is the one swapped.
        var contentControl = FindVisualChild<ContentControl>(cell);
        if (contentControl is null)
        {
            return;
        }

        var editorTemplate = contentControl.TryFindResource(editorTemplateKey) as DataTemplate;

        // A missing resource leaves the cell in viewer mode, but the previous edit has already
        // been saved and closed.
        if (editorTemplate is null)
        {
            return;
        }

        _viewerTemplate = contentControl.ContentTemplate;
        _currentContentControl = contentControl;
        contentControl.ContentTemplate = editorTemplate;
        // Builds the new template now so that its elements exist when the deferred search runs.
        contentControl.UpdateLayout();
        ScheduleEditorFocus(contentControl);
    }

    private void ScheduleEditorFocus(FrameworkElement container)
    {
        // The search runs at Loaded priority so that the editor template's visual tree is
        // generated before it is searched. If no SegmentEditor is found, _currentEditor stays
        // null.
        Dispatcher.BeginInvoke(new System.Action(() =>
        {
            var editor = FindVisualChild<SegmentEditor>(container);
            if (editor is null)
            {
                return;
            }
            _currentEditor = editor;
            // This subscription is what ends the edit when focus leaves the editor; ExitEditMode
            // removes it.
            _currentEditor.LostKeyboardFocus += OnEditorLostKeyboardFocus;

            var richTextBox = FindVisualChild<SegmentRichTextBox>(editor);
            if (richTextBox is not null)
            {
                // Focusing the inner SegmentRichTextBox is what lets the Escape and Enter checks
                // in PreviewKeyDown recognise an edit in progress.
                richTextBox.Focus();
                Keyboard.Focus(richTextBox);
            }
            else
            {
                editor.Focus();
            }

        }), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    private void ExitEditMode(bool save = true)
    {
        if (_currentEditor is not null)
        {
            // The handler is removed before committing or rolling back, so focus changes caused by
            // those calls cannot re-enter through OnEditorLostKeyboardFocus.
            _currentEditor.LostKeyboardFocus -= OnEditorLostKeyboardFocus;
            if (save)
            {
                _currentEditor.UpdateSegment();
            }
            else
            {
                _currentEditor.RollbackChanges();
            }

            _currentEditor = null;
        }

        // Restoring the template does not depend on the editor: if no SegmentEditor was found
        // after the swap, the cell still gets its viewer template back here.
        if (_currentContentControl is not null && _viewerTemplate is not null)
        {
            _currentContentControl.ContentTemplate = _viewerTemplate;
            _currentContentControl = null;
            _viewerTemplate = null;
        }
    }

    private void OnEditorLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Focus moving between elements inside the editor is ignored.
        if (sender is not SegmentEditor editor || editor.IsKeyboardFocusWithin)
        {
            return;
        }

        var newFocus = e.NewFocus as DependencyObject;

        // The decision is deferred at Input priority so that focus has settled first. The call is
        // dropped if another edit has started or focus has come back to the editor.
        Dispatcher.BeginInvoke(new System.Action(() =>
        {
            if (!ReferenceEquals(_currentEditor, editor) || editor.IsKeyboardFocusWithin)
            {
                return;
            }

            // Both the element now focused and the original focus target are checked, because
            // focus moving into a context menu must not end the edit.
            if ((FindAncestorContextMenu(Keyboard.FocusedElement as DependencyObject)
                ?? FindAncestorContextMenu(newFocus)) is { } menu)
            {
                // Removing the handler before adding it keeps a menu that opens repeatedly from
                // collecting duplicate handlers.
                menu.Closed -= OnEditorContextMenuClosed;
                menu.Closed += OnEditorContextMenuClosed;
                return;
            }

            ExitEditMode();
        }), System.Windows.Threading.DispatcherPriority.Input);
    }

    private void OnEditorContextMenuClosed(object sender, RoutedEventArgs e)
    {
        // The handler is one-shot: it removes itself from the menu that raised it.
        if (sender is ContextMenu menu)
        {
            menu.Closed -= OnEditorContextMenuClosed;
        }

        Dispatcher.BeginInvoke(new System.Action(() =>
        {
            // Exits with a save only if focus did not return to the editor when the menu closed.
            if (_currentEditor is not null && !_currentEditor.IsKeyboardFocusWithin)
            {
                ExitEditMode();
            }
        }), System.Windows.Threading.DispatcherPriority.Input);
    }

    private static ContextMenu? FindAncestorContextMenu(DependencyObject? element)
    {
        while (element is not null)
        {
            if (element is ContextMenu menu)
            {
                return menu;
            }

            // Walks logical parents first and falls back to the visual parent only when an element
            // has no logical parent.
            var parent = LogicalTreeHelper.GetParent(element);
            if (parent is null && element is Visual)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            element = parent;
        }
        return null;
    }

    /// <summary>
    /// Does a depth-first, pre-order search and returns the first descendant of type T, or null if
    /// there is none; the parent itself is not tested.
    /// </summary>
    private static T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        if (parent is null)
        {
            return null;
        }

        var childCount = VisualTreeHelper.GetChildrenCount(parent);

        for (var i = 0; i < childCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            if (child is T t)
            {
                return t;
            }

            var result = FindVisualChild<T>(child);
            if (result is not null)
            {
                return result;
            }
        }

        return null;
    }
}
