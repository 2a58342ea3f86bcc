/*
 * Shows a PrintPreviewControl in a light-dismiss popup, inside a white panel with a black border.
 * The Close command closes the popup. While printing runs, the popup is locked open and disabled.
 * Once the popup closes, it disposes itself and the preview control, so each instance can be shown
 * only once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Printing;

namespace Xceed.Wpf.DataGrid.Print
{
  internal sealed class PrintPreviewPopup : Popup, IDisposable
  {
    private PrintPreviewControl m_printPreviewControl;

    public PrintPreviewPopup( PrintPreviewControl printPreviewControl)
    {
      if( printPreviewControl == null )
        throw new ArgumentNullException( "printPreviewControl" );

      // StaysOpen false means a click outside the popup closes it.
      this.StaysOpen = false;
      m_printPreviewControl = printPreviewControl;

      this.Child = new Border()
      {
        Background = Brushes.White,
        BorderBrush = Brushes.Black,
        BorderThickness = new Thickness( 1 ),
        Padding = new Thickness( 4 ),
        Child = m_printPreviewControl,
      };

      // A Close command routed up from within the preview is handled here and closes the popup.
      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, this.OnCloseCommand ) );
      m_printPreviewControl.IsPrintingChanged += PrintPreviewControl_IsPrintingChanged;
    }

    internal void InitializePrintPreviewControl( DataGridControl datagridControl,
                                                string documentTitle,
                                                bool userPageRangeEnabled,
                                                EventHandler<ProgressEventArgs> progressCallBack,
                                                bool showProgressWindow,
                                                PrintTicket defaultPrintTicket )
    {
      m_printPreviewControl.InitializePrintPreviewControl( datagridControl, documentTitle, userPageRangeEnabled, progressCallBack, showProgressWindow, defaultPrintTicket );
    }

    private void OnCloseCommand( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;

      this.StaysOpen = false;
      this.IsOpen = false;
    }

    /// <summary>
    /// Closing always leads to Dispose, which removes the content and disposes the preview control.
    /// </summary>
    protected override void OnClosed( EventArgs e )
    {
      base.OnClosed( e );
      this.Dispose();
    }

    private void PrintPreviewControl_IsPrintingChanged( object sender, RoutedEventArgs e )
    {
      // While printing, StaysOpen true stops an outside click from closing the popup mid-print,
      // and disabling it blocks input. Both settings are restored when printing ends.
      if( m_printPreviewControl.IsPrinting )
      {
        this.StaysOpen = true;
        this.IsEnabled = false;
      }
      else
      {
        this.StaysOpen = false;
        this.IsEnabled = true;
      }
    }

    /// <summary>
    /// Removing the border detaches the preview control from the popup. A second call finds the
    /// child and the control already cleared and does nothing more.
    /// </summary>
    public void Dispose()
    {
      Border border = this.Child as Border;
      if( border != null )
      {
        this.Child = null;
      }

      if( m_printPreviewControl != null )
      {
        m_printPreviewControl.IsPrintingChanged -= PrintPreviewControl_IsPrintingChanged;
        m_printPreviewControl.Dispose();
        m_printPreviewControl = null;
      }
    }
  }
}
