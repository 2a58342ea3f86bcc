/*
 * Lets listeners hear ScrollViewer.ScrollChanged through WPF's weak event table, so that
 * subscribing does not keep listeners alive. Static methods register listeners with one manager
 * instance created on demand. WPF hooks each source when its first listener arrives and unhooks it
 * when the last one leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace Xceed.Wpf.DataGrid
{
  internal class ScrollChangedWeakEventManager : WeakEventManager
  {
    internal static void AddListener( ScrollViewer source, IWeakEventListener listener )
    {
      ScrollChangedWeakEventManager.CurrentManager.ProtectedAddListener( source, listener );
    }

    internal static void RemoveListener( ScrollViewer source, IWeakEventListener listener )
    {
      ScrollChangedWeakEventManager.CurrentManager.ProtectedRemoveListener( source, listener );
    }

    /// <summary>
    /// Sources that are not a ScrollViewer are ignored here and in StopListening, so a mismatched
    /// source is never hooked.
    /// </summary>
    protected override void StartListening( object source )
    {
      ScrollViewer scrollViewer = source as ScrollViewer;
      if( scrollViewer != null )
        scrollViewer.ScrollChanged += this.ScrollViewer_ScrollChanged;
    }

    protected override void StopListening( object source )
    {
      ScrollViewer scrollViewer = source as ScrollViewer;
      if( scrollViewer != null )
        scrollViewer.ScrollChanged -= this.ScrollViewer_ScrollChanged;
    }

    /// <summary>
    /// The first access creates the instance and registers it with SetCurrentManager; later
    /// accesses return the registered one.
    /// </summary>
    private static ScrollChangedWeakEventManager CurrentManager
    {
      get
      {
        Type managerType = typeof( ScrollChangedWeakEventManager );
        ScrollChangedWeakEventManager manager = ( ScrollChangedWeakEventManager )ScrollChangedWeakEventManager.GetCurrentManager( managerType );
        if( manager == null )
        {
          manager = new ScrollChangedWeakEventManager();
          ScrollChangedWeakEventManager.SetCurrentManager( managerType, manager );
        }
        return manager;
      }
    }

    /// <summary>
    /// The original ScrollChangedEventArgs is passed to every listener registered for this
    /// ScrollViewer.
    /// </summary>
    private void ScrollViewer_ScrollChanged( object sender, ScrollChangedEventArgs e )
    {
      this.DeliverEvent( sender, e );
    }
  }
}
