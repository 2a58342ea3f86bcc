/*
 * Starts a text drag out of a grid when the mouse leaves it while the left button is still down.
 * The selected rows that implement IDragableObject give their DragText, joined by newlines, as a
 * Move drag. _isMouseClicked is set on press, cleared on release, and cleared again once a leave
 * has been handled, so one press starts at most one drag.
 */
using DevExpress.Xpf.Grid;
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Soltenor.Presentation.Domain;
using Soltenor.Utilities.Extensions;

namespace Soltenor.Presentation.UI.DevExpress.Behaviours
{
    public class DragSelectedGridRowsBehaviour : Behavior<GridControl>
    {
        private bool _isMouseClicked;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += (o, e) => { _isMouseClicked = true; };
            AssociatedObject.MouseLeftButtonUp += (o, e) => { _isMouseClicked = false; };
            AssociatedObject.MouseLeave += MouseLeave;
        }

        private void MouseLeave(object sender, MouseEventArgs e)
        {
            if (_isMouseClicked)
            {
                var data = new DataObject();
                if (AssociatedObject.SelectedItems != null)
                {
                    var str = AssociatedObject.SelectedItems.OfType<IDragableObject>().Select(x => x.DragText).ToDelimitedString(Environment.NewLine);
                    data.SetText(str);
                    DragDrop.DoDragDrop(AssociatedObject, data, DragDropEffects.Move);
                }

                _isMouseClicked = false;
            }
        }
    }
}
