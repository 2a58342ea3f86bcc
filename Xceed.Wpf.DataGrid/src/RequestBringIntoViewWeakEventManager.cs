/*
 * Lets listeners hear FrameworkElement.RequestBringIntoView through WPF's weak event table, so
 * that subscribing does not keep them alive. The static methods register listeners with one
 * manager instance created on demand. WPF hooks the event on a source when its first listener
 * arrives and unhooks it when the last one leaves, and DeliverEvent passes each raise to that
 * source's listeners.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
  internal class RequestBringIntoViewWeakEventManager : WeakEventManager
  {
    /// <summary>
    /// The first access creates the instance and registers it; later accesses reuse the registered
    /// one.
    /// </summary>
    private static RequestBringIntoViewWeakEventManager CurrentManager
    {
      get
      {
        Type managerType = typeof( RequestBringIntoViewWeakEventManager );
        RequestBringIntoViewWeakEventManager manager = ( RequestBringIntoViewWeakEventManager )RequestBringIntoViewWeakEventManager.GetCurrentManager( managerType );
        if( manager == null )
        {
          manager = new RequestBringIntoViewWeakEventManager();
          RequestBringIntoViewWeakEventManager.SetCurrentManager( managerType, manager );
        }
        return manager;
      }
    }

    internal static void AddListener( FrameworkElement source, IWeakEventListener listener )
    {
      RequestBringIntoViewWeakEventManager.CurrentManager.ProtectedAddListener( source, listener );
    }

    internal static void RemoveListener( FrameworkElement source, IWeakEventListener listener )
    {
      RequestBringIntoViewWeakEventManager.CurrentManager.ProtectedRemoveListener( source, listener );
    }


    /// <summary>
    /// The source is cast directly rather than checked, which matches AddListener accepting only
    /// FrameworkElement.
    /// </summary>
    protected override void StartListening( object source )
    {
      FrameworkElement ctrl = ( FrameworkElement )source;
      ctrl.RequestBringIntoView += new RequestBringIntoViewEventHandler( this.OnEventRaised );
    }

    protected override void StopListening( object source )
    {
      FrameworkElement ctrl = ( FrameworkElement )source;
      // Removing a newly built delegate works because delegates compare equal when their target
      // and method match.
      ctrl.RequestBringIntoView -= new RequestBringIntoViewEventHandler( this.OnEventRaised );
    }

    void OnEventRaised( object sender, RequestBringIntoViewEventArgs e )
    {
      this.DeliverEvent( sender, e );
    }
  }
}
