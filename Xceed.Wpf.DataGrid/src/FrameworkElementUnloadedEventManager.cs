/*
 * Lets listeners hear a FrameworkElement's Unloaded event through WPF's weak event table, so that
 * subscribing does not keep the listener alive. Callers go through the static AddListener and
 * RemoveListener, which route to one manager instance that is created on first use. When the first
 * listener for a source arrives, WPF calls StartListening; when the last one leaves, it calls
 * StopListening. Each Unloaded raise is passed through DeliverEvent to every listener registered
 * for that element.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class FrameworkElementUnloadedEventManager : WeakEventManager
  {
    internal static void AddListener( FrameworkElement source, IWeakEventListener listener )
    {
      FrameworkElementUnloadedEventManager.CurrentManager.ProtectedAddListener( source, listener );
    }

    internal static void RemoveListener( FrameworkElement source, IWeakEventListener listener )
    {
      FrameworkElementUnloadedEventManager.CurrentManager.ProtectedRemoveListener( source, listener );
    }

    protected override void StartListening( object source )
    {
      FrameworkElement sourceAsFrameWorkElement = source as FrameworkElement;
      if( sourceAsFrameWorkElement == null )
        return;

      sourceAsFrameWorkElement.Unloaded += OnEventRaised;
    }

    protected override void StopListening( object source )
    {
      FrameworkElement sourceAsFrameWorkElement = source as FrameworkElement;
      if( sourceAsFrameWorkElement == null )
        return;
      Dispatcher dispatcher = sourceAsFrameWorkElement.Dispatcher;

      // Unhooking runs on the element's own dispatcher thread. If the caller is already on that
      // thread, the handler is removed at once; otherwise the removal is queued with BeginInvoke
      // at Send priority and happens later, asynchronously.
      if( dispatcher.CheckAccess() )
        StopListening( sourceAsFrameWorkElement );
      else
        dispatcher.BeginInvoke( new Action<FrameworkElement>( StopListening ), DispatcherPriority.Send, sourceAsFrameWorkElement );
    }

    private void StopListening( FrameworkElement fe )
    {
      fe.Unloaded -= OnEventRaised;
    }

    /// <summary>
    /// The first read creates the manager and registers it with SetCurrentManager, so later reads
    /// get that same instance back from GetCurrentManager.
    /// </summary>
    private static FrameworkElementUnloadedEventManager CurrentManager
    {
      get
      {
        Type managerType = typeof( FrameworkElementUnloadedEventManager );
        FrameworkElementUnloadedEventManager manager = (FrameworkElementUnloadedEventManager)FrameworkElementUnloadedEventManager.GetCurrentManager( managerType );
        if( manager == null )
        {
          manager = new FrameworkElementUnloadedEventManager();
          FrameworkElementUnloadedEventManager.SetCurrentManager( managerType, manager );
        }
        return manager;
      }
    }

    private void OnEventRaised( object sender, RoutedEventArgs e )
    {
      this.DeliverEvent( sender, e );
    }
  }
}
