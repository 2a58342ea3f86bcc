using Microsoft.Xaml.Behaviors;
using Xceed.Wpf.DataGrid;

namespace Soltenor.Presentation.UI.Xceed.Behaviors
{
  // Behavior that attaches to DataGridControl for synchronization tasks (currently empty)
  public class SynchronizationBehavior : Behavior<DataGridControl>
  {
    // Attach and detach lifecycle hooks
    protected override void OnAttached()
    {
      base.OnAttached();
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
    }

    /// <summary>
    /// Declared but never subscribed in this class.
    /// </summary>
    void OnCurrentChanged(object sender, DataGridCurrentChangedEventArgs args)
    {
      
    }
  }
}
