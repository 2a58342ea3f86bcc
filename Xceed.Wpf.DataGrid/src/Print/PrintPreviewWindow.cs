/*
 * Shows a PrintPreviewControl as the only content of a window, inside a Grid, owned by the window
 * that contains the data grid when one is found. The Close command closes the window. Closing is
 * refused while printing runs; otherwise DialogResult is set to the preview's PrintedSuccessfully.
 * After the window closes, it unhooks and disposes the preview control.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Printing;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid.Print
{
  internal sealed class PrintPreviewWindow : Window, IDisposable
  {
    private PrintPreviewControl m_printPreviewControl;

    internal PrintPreviewWindow( PrintPreviewControl printPreviewControl )
    {
      if( printPreviewControl == null )
        throw new ArgumentNullException( "printPreviewControl" );

      m_printPreviewControl = printPreviewControl;

      Grid grid = new Grid();
      grid.Children.Add( m_printPreviewControl );
      // The control is added once here; this Grid is the window's content.
      this.AddChild( grid );

      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Close, this.OnCloseCommand ) );
      m_printPreviewControl.IsPrintingChanged += PrintPreviewControl_IsPrintingChanged;
    }

    private void PrintPreviewControl_IsPrintingChanged( object sender, RoutedEventArgs e )
    {
      // The window is disabled for the whole time printing runs.
      this.IsEnabled = !m_printPreviewControl.IsPrinting;
    }


    private void OnCloseCommand( object sender, ExecutedRoutedEventArgs e )
    {
      e.Handled = true;
      this.Close();
    }

    protected override void OnClosing( CancelEventArgs e )
    {
      // Cancels any close attempt while printing is in progress, including one from the title bar.
      if( m_printPreviewControl != null )
        e.Cancel = m_printPreviewControl.IsPrinting;

      // A ShowDialog caller receives whether printing succeeded as the dialog result.
      if( !e.Cancel && m_printPreviewControl != null )
        this.DialogResult = m_printPreviewControl.PrintedSuccessfully;

      base.OnClosing( e );
    }

    protected override void OnClosed( EventArgs e )
    {
      this.Dispose();
      base.OnClosed( e );
    }


    internal void InitializePrintPreviewControl( DataGridControl datagridControl,
                                                string documentTitle,
                                                bool userPageRangeEnabled,
                                                EventHandler<ProgressEventArgs> progressCallBack,
                                                bool showProgressWindow,
                                                PrintTicket defaultPrintTicket)
    {

      if( datagridControl != null )
      {
        try
        {
          // An owner that is already set is kept. A failed lookup is swallowed, and the preview
          // opens without an owner.
          if( this.Owner == null )
            this.Owner = TreeHelper.FindParent<Window>( datagridControl );
        }
        catch
        { }
      }
      m_printPreviewControl.InitializePrintPreviewControl( datagridControl, documentTitle, userPageRangeEnabled, progressCallBack, showProgressWindow, defaultPrintTicket );
    }

    /// <summary>
    /// The setter only replaces the reference that closing and Dispose use. The control shown in
    /// the Grid and the IsPrintingChanged subscription stay with the one given to the constructor.
    /// </summary>
    public PrintPreviewControl PrintPreviewControl
    {
      get
      {
        return m_printPreviewControl;
      }
      set
      {
        m_printPreviewControl = value;
      }
    }

    /// <summary>
    /// Clearing Owner removes this window from the owner's owned windows. The preview control is
    /// then unhooked and disposed, and the field is cleared so repeat calls skip it.
    /// </summary>
    public void Dispose()
    {
      if( this.Owner != null )
      {
        this.Owner = null;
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
