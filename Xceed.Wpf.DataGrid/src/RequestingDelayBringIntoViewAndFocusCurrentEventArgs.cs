/*
 * Event data that carries which AutoScrollCurrentItemSourceTriggers value asked for bringing the
 * current item into view and focusing it after a delay; the value is fixed when the object is
 * built.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
  internal class RequestingDelayBringIntoViewAndFocusCurrentEventArgs : EventArgs
  {
    private readonly AutoScrollCurrentItemSourceTriggers m_trigger;

    internal RequestingDelayBringIntoViewAndFocusCurrentEventArgs( AutoScrollCurrentItemSourceTriggers trigger )
    {
      m_trigger = trigger;
    }

    internal AutoScrollCurrentItemSourceTriggers Trigger
    {
      get
      {
        return m_trigger;
      }
    }
  }
}
