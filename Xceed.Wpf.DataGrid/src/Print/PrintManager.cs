/*
 * Prints or exports a DataGridControl to XPS through its DataGridPaginator, and can show a modal
 * progress window styled by the grid's print view. Each path stores the caller's progress callback
 * and a cancel delegate in shared fields, starts an asynchronous write, shows the progress window
 * if one was asked for, and then pumps the dispatcher until a completion or cancellation handler
 * sets m_writingCompleted. Paginator progress goes to the caller's callback, and a Cancel set
 * there calls the active writer's CancelAsync. The boolean results report whether the job finished
 * without being canceled, and Dispose clears the shared state.
 */
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Printing;
using System.Windows.Threading;
using Xceed.Utils.Wpf;


namespace Xceed.Wpf.DataGrid.Print
{
  internal class PrintManager : IDisposable
  {
    public PrintManager()
    {
    }



    /// <summary>
    /// Wraps the CancelAsync of whichever asynchronous writer is active, so pagination_Progress can
    /// cancel either the printer writer or the XPS serializer in the same way.
    /// </summary>
    private delegate void CancelWritingHandler();

    private CancelWritingHandler m_cancelWritingHandler;
    private EventHandler<ProgressEventArgs> m_userProgressCallback;
    private Window m_progressWindow;
    /// <summary>
    /// Set by the completion and cancellation handlers; both wait loops keep pumping the dispatcher
    /// until it becomes true.
    /// </summary>
    private bool m_writingCompleted;
    private bool m_jobCanceled;
    /// <summary>
    /// Set only by the full-trust print path; Dispose clears the stored ticket only when this is
    /// set.
    /// </summary>
    private bool m_usingPrintTicket;
    /// <summary>
    /// Handed to the XPS writer each time it raises WritingPrintTicketRequired.
    /// </summary>
    private PrintTicket m_currentPrintTicket;



    /// <summary>
    /// Builds the window but does not show it. The content is the paginator's ProgressInfo,
    /// displayed through the view's template, and the owner is the window that hosts the grid so it
    /// can open centered over it.
    /// </summary>
    private static Window CreateProgressWindow( object content, DataGridControl dataGridControl )
    {
      var printView = dataGridControl.GetPrintView();

      Window w = new Window();

      Style progressWindowStyle = printView.ProgressWindowStyle;
      if( progressWindowStyle != null )
      {
        w.Style = progressWindowStyle;
      }

      if( printView.ProgressWindowTitle != null )
        w.Title = printView.ProgressWindowTitle;

      w.Content = content;
      w.ContentTemplate = printView.ProgressWindowContentTemplate;
      w.Owner = Window.GetWindow( dataGridControl );
      w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

      return w;
    }

    /// <summary>
    /// Skips showing a dialog and prints with a PrintDialog the caller has already set up.
    /// </summary>
    internal bool PrintFromPreview( DataGridControl dataGridControl, PrintDialog printDialog, 
      string documentTitle, bool userPageRangeEnabled, EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow )
    {
      return this.Print( dataGridControl, printDialog, documentTitle, userPageRangeEnabled, progressCallback, showProgressWindow );
    }

    /// <summary>
    /// Shows a PrintDialog and returns false, printing nothing, when the user dismisses it
    /// (ShowDialog gives false or null). A non-null printTicket is first merged into the default
    /// queue's ticket before the dialog opens.
    /// </summary>
    internal bool Print( DataGridControl dataGridControl, string documentTitle, bool userPageRangeEnabled, 
                         EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow, PrintTicket printTicket )
    {
      m_writingCompleted = false;
      m_userProgressCallback = progressCallback;

      PrintDialog printDialog = new PrintDialog();
      printDialog.UserPageRangeEnabled = userPageRangeEnabled;

      if( printTicket != null )
      {
        PrintQueue defaultPrintQueue = PrintHelper.GetPrintQueue( printDialog );
        // Falls back to the queue's default ticket when the queue has no user ticket.
        PrintTicket queuePrintTicket = PrintHelper.GetPrintTicket( defaultPrintQueue ) ?? PrintHelper.GetDefaultPrintTicket( defaultPrintQueue );
        bool ticketChanged = PrintHelper.MergePrintTicket( defaultPrintQueue, queuePrintTicket, printTicket );
        // The ticket is read again and given to the dialog only when the merge reports a change;
        // otherwise the dialog keeps its own ticket.
        if( ticketChanged )
        {
          PrintTicket newPrintTicket = PrintHelper.GetPrintTicket( defaultPrintQueue );
          if( newPrintTicket != null )
          {
            printDialog.PrintTicket = newPrintTicket;
          }
        }
      }

      bool result = printDialog.ShowDialog().GetValueOrDefault();
      if( !result )
        return false;

      // The returned value is ignored because m_jobCanceled, read on the next line, holds the same
      // result.
      this.Print( dataGridControl, printDialog, documentTitle, userPageRangeEnabled, progressCallback, showProgressWindow );

      return !m_jobCanceled;
    }

    private bool Print( DataGridControl dataGridControl, PrintDialog printDialog, 
                        string documentTitle, bool userPageRangeEnabled, 
                        EventHandler<ProgressEventArgs> progressCallback, bool showProgressWindow )
    {
      m_writingCompleted = false;
      m_userProgressCallback = progressCallback;

      using( DataGridPaginator paginator = ((IDocumentPaginatorSource)dataGridControl).DocumentPaginator as DataGridPaginator )
      {
        paginator.InitializeSettings( printDialog );

        // A user page range is applied only when the dialog allowed it and the user picked
        // specific pages; otherwise the range set by InitializeSettings stays.
        if( printDialog.UserPageRangeEnabled && printDialog.PageRangeSelection == PageRangeSelection.UserPages )
          paginator.PageRange = printDialog.PageRange;

        paginator.DocumentTitle = documentTitle;

        // Kept in a local so the finally block removes the same delegate instance it added.
        EventHandler<ProgressEventArgs> paginatorProgressEventHandler = new EventHandler<ProgressEventArgs>( pagination_Progress );
        paginator.Progress += paginatorProgressEventHandler;

        try
        {
          try
          {
            NamedPermissionSet pset = new NamedPermissionSet( "FullTrust" );
            // Demand throws SecurityException when the caller lacks full trust. The catch below
            // then prints synchronously through the dialog, with no progress window and no
            // asynchronous writer.
            pset.Demand();

            PrintWithFullTrust( dataGridControl, paginator, printDialog, userPageRangeEnabled, showProgressWindow );
          }
          catch( SecurityException )
          {
            try
            {
              printDialog.PrintDocument( paginator, documentTitle );
            }
            catch( PrintSystemException )
            { }
          }
        }
        finally
        {
          paginator.Progress -= paginatorProgressEventHandler;
        }
      }
      return !m_jobCanceled;
    }

    private void PrintWithFullTrust( DataGridControl dataGridControl, DataGridPaginator dataGridPaginator, 
      PrintDialog printDialog, bool userPageRangeEnabled, bool showProgressWindow )
    {
      PrintQueue printerQ = printDialog.PrintQueue;
      XpsDocumentWriter xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter( printerQ );

      m_usingPrintTicket = true;
      m_currentPrintTicket = printDialog.PrintTicket;
      // Ticket order: the dialog's ticket, then the queue's user ticket, then the queue's default
      // ticket.
      if( m_currentPrintTicket == null )
      {
        m_currentPrintTicket = printerQ.UserPrintTicket;

        if( m_currentPrintTicket == null )
          m_currentPrintTicket = printerQ.DefaultPrintTicket;
      }

      m_cancelWritingHandler = new CancelWritingHandler( xpsDocumentWriter.CancelAsync );

      xpsDocumentWriter.WritingPrintTicketRequired += new WritingPrintTicketRequiredEventHandler( xpsDocumentWriter_WritingPrintTicketRequired );
      xpsDocumentWriter.WritingCancelled += new WritingCancelledEventHandler( xpsDocumentWriter_WritingCancelled );
      xpsDocumentWriter.WritingCompleted += new WritingCompletedEventHandler( XpsDocumentWriter_WritingCompleted );

      m_progressWindow = showProgressWindow ? CreateProgressWindow( dataGridPaginator.ProgressInfo, dataGridControl ) : null;

      // WriteAsync returns at once. Completion and cancellation events arrive later through the
      // dispatcher.
      xpsDocumentWriter.WriteAsync( dataGridPaginator );

      // The window is skipped if writing already finished. ShowDialog blocks until
      // XpsDocumentWriter_WritingCompleted closes it with DialogResult true. Any other close, such
      // as the user closing the window, cancels the writer.
      if( m_progressWindow != null && !m_writingCompleted )
      {
        bool? dialogResult = m_progressWindow.ShowDialog();
        if( dialogResult != true || dialogResult == null )
        {
          xpsDocumentWriter.CancelAsync();
        }
      }

      // Background-priority pumping lets the writer's events run on this thread, so the method
      // returns only after a handler sets the flag.
      while( !m_writingCompleted )
      {
        // Allow the UI thread to handle pending events
        DispatcherHelper.DoEvents( DispatcherPriority.Background );
      }
    }

    private void xpsDocumentWriter_WritingPrintTicketRequired( object sender, WritingPrintTicketRequiredEventArgs e )
    {
      // The same ticket is supplied for every scope the writer asks about.
      e.CurrentPrintTicket = m_currentPrintTicket;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods" )]

    internal bool ExportToXps( DataGridControl dataGridControl, Stream stream, System.Windows.Size pageSize, Rect imageableArea,
      System.Windows.Controls.PageRange pageRange, CompressionOption compressionOption, EventHandler<ProgressEventArgs> progressCallback, 
      bool showProgressWindow, bool printPreview )
    {
      // Unlike Print, there is no fallback here: a SecurityException from this demand reaches the
      // caller.
      new NamedPermissionSet( "FullTrust" ).Demand();

      m_writingCompleted = false;
      m_userProgressCallback = progressCallback;

      using( var paginator = ((IDocumentPaginatorSource)dataGridControl).DocumentPaginator as DataGridPaginator )
      {
        paginator.PageSize = pageSize;
        paginator.ImageableArea = imageableArea;
        // The page size and imageable area are given explicitly, so orientation is left Unknown.
        paginator.PageOrientation = PageOrientation.Unknown;
        paginator.PageRange = pageRange;
        paginator.IsPrintPreview = printPreview;

        EventHandler<ProgressEventArgs> paginatorProgressEventHandler = new EventHandler<ProgressEventArgs>( pagination_Progress );
        paginator.Progress += paginatorProgressEventHandler;

        try
        {
          // FileMode.Create replaces the stream's content. The package and document stay open
          // until the wait loop below ends, so serialization finishes before they are disposed.
          using( Package package = Package.Open( stream, FileMode.Create, FileAccess.ReadWrite ) )
          {
            using( XpsDocument xpsDocument = new XpsDocument( package, compressionOption ) )
            {
              XpsSerializationManagerAsync xpsSerializationManager =
              new XpsSerializationManagerAsync( new XpsPackagingPolicy( xpsDocument ), false );

              m_cancelWritingHandler = new CancelWritingHandler( xpsSerializationManager.CancelAsync );
              xpsSerializationManager.XpsSerializationCompleted += new XpsSerializationCompletedEventHandler( XpsSerializationManagerAsync_XpsSerializationCompleted );

              m_progressWindow = showProgressWindow ? CreateProgressWindow( paginator.ProgressInfo, dataGridControl ) : null;

              // SaveAsXaml starts asynchronous serialization.
              // XpsSerializationManagerAsync_XpsSerializationCompleted ends the wait.
              xpsSerializationManager.SaveAsXaml( paginator );

              if( m_progressWindow != null && !m_writingCompleted )
              {
                bool? dialogResult = m_progressWindow.ShowDialog();
                if( dialogResult != true || dialogResult == null )
                {
                  xpsSerializationManager.CancelAsync();
                }
              }

              while( !m_writingCompleted )
              {
                // Allow the UI thread to handle pending events
                DispatcherHelper.DoEvents( DispatcherPriority.Background );
              }
            }
          }
        }
        finally
        {
          paginator.Progress -= paginatorProgressEventHandler;
        }
      }
      return !m_jobCanceled;

    }

    /// <summary>
    /// Progress is forwarded only when the caller gave a callback, so cancellation can only come
    /// from that callback. For example, a callback that sets e.Cancel to true calls the writer's
    /// CancelAsync, and the writer's cancel or completion handler then sets the flags that end the
    /// wait loop.
    /// </summary>
    private void pagination_Progress( object sender, ProgressEventArgs e )
    {
      if(m_userProgressCallback != null)
      {
        m_userProgressCallback( sender, e );

        if(e.Cancel && m_cancelWritingHandler != null)
        {
          m_cancelWritingHandler();
        }
      }
    }

    private void xpsDocumentWriter_WritingCancelled( object sender, WritingCancelledEventArgs e )
    {
      // Both flags are set so the wait loop exits and the print methods return false.
      m_jobCanceled = true;
      m_writingCompleted = true;
    }

    private void XpsDocumentWriter_WritingCompleted( object sender, WritingCompletedEventArgs e )
    {
      m_jobCanceled = e.Cancelled;
      if( m_progressWindow != null && m_progressWindow.IsVisible )
      {
        // Closing with DialogResult true makes the pending ShowDialog return true, so the caller
        // does not issue a second CancelAsync. The completion flag is set last.
        m_progressWindow.DialogResult = true;
        m_progressWindow.Close();
      }
      m_writingCompleted = true;
    }

    private void XpsSerializationManagerAsync_XpsSerializationCompleted( object sender, XpsSerializationCompletedEventArgs e )
    {
      // Same sequence as the print writer's completion handler, for the export path.
      m_jobCanceled = e.Cancelled;
      if( m_progressWindow != null && m_progressWindow.IsVisible )
      {
        m_progressWindow.DialogResult = true;
        m_progressWindow.Close();
      }
      m_writingCompleted = true;
    }

    /// <summary>
    /// Resets every shared field, including callbacks, the window reference and the flags.
    /// </summary>
    void IDisposable.Dispose()
    {
      m_writingCompleted = false;
      m_jobCanceled = false;
      m_userProgressCallback = null;
      m_cancelWritingHandler = null;
      m_progressWindow = null;
      if( m_usingPrintTicket )
        ClearPrintTicket();
      m_usingPrintTicket = false;
    }

    private void ClearPrintTicket()
    {
      m_currentPrintTicket = null;
    }
  }
}
