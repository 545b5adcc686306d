/*
 * Handles the dashboard's row and bulk commands: checking all rows, marking checked rows
 * Completed, previewing, duplicating and converting a request, moving rows up or down, opening
 * timers, and filtering by service and status. Row buttons and check boxes carry their data in
 * Tag, either a DesignServicesData line item or a List<object> whose slots hold the row
 * StackPanel, the line item or a direction string. Database reads go through GALMELIN_Operations
 * and are retried once after Utilities.ThreadDelay when they return null; a second null ends the
 * command. When the code changes a combo box selection itself, it detaches the SelectionChanged
 * handler first, so the change does not run the handler again or start an extra search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;

using SQLTables;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using PurchaseManager.UI.Forms;
using MySql.Data.MySqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;

namespace PurchaseManager.UI
{
  public partial class ProposalsDashboard : Window
  {
    /// <summary>
    /// Sets every check box in _ChkBoxList to the opposite of CheckedState and then flips
    /// CheckedState, so repeated clicks alternate between check-all and uncheck-all. Example: with
    /// CheckedState false, every box becomes checked and CheckedState becomes true. Does nothing
    /// unless the user flag is set.
    /// </summary>
    private void ChkBoxBtn_Click( object sender, RoutedEventArgs e )
    {
      if( _QuavivanUser )
      {
        int CBCnt = _ChkBoxList.Count();
        for ( int I = 0; I < CBCnt; I++ )
          _ChkBoxList[ I ].IsChecked = !CheckedState;

        CheckedState = !CheckedState;
      }
    }

    /// <summary>
    /// Runs the chosen command on every checked row, then clears the commands combo box so the same
    /// command can be picked again and still raise SelectionChanged. Only one command name is
    /// handled; any other value just clears the box.
    /// </summary>
    private void CommandsCb_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if( _QuavivanUser && ProposalLineItemStack != null  )
      {
        if ( sender is ComboBox CB && CB != null )
        {
          // The selected entry's text is matched against literal command names in the switch
          // below.
          var val = Utilities.Utilities.GetSelectedValueFromIndex( CB, CB.SelectedIndex );

          switch ( val )
          {
            case "Set Checked to Completed":
              // No row is changed unless the user answers Yes.
              MessageBoxResult result = MessageBox.Show( "Set all checked line items to Completed?", "Confirm Command", MessageBoxButton.YesNo );
              if ( result == MessageBoxResult.Yes )
              {
                foreach ( CheckBox item in _ChkBoxList )
                {
                  // IsChecked != false also treats the indeterminate (null) state as checked.
                  if( item.IsChecked != false )
                  {
                    // Check boxes whose Tag is not a List<object> are skipped; the list should
                    // hold the row StackPanel at slot 0 and its line item at slot 1.
                    if( item.Tag == null || !( item.Tag is List<object> LO ) )
                      continue;

                    if ( LO[ 0 ] is StackPanel SP && LO[ 1 ] is DesignServicesData lineitem )
                    {
                      // Graphics requests keep their status in PosterStatus and GraphicsStatus,
                      // and every other service uses ProposalStatus; the two branches differ only
                      // in the column, the child indexes and the status handler.
                      if ( lineitem.DesignService != "Graphics Request" )
                      {
                        // Writes the status to the Proposals table row with this ProposalNum, then
                        // stamps ModifiedDate and ModifiedTime from the SQL server clock rather
                        // than the local clock.
                        GALMELIN_Operations.UpdateTableField( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], "ProposalStatus", "Completed", "ProposalNum", lineitem.ProposalNum );

                        DateTime DT = GALMELIN_Operations.GetSQLServerTime();
                        // The date has no zero padding: month 3, day 7 gives "3/7/" followed by
                        // the year.
                        string date = string.Format( "{0}/{1}/{2}", DT.Month, DT.Day, DT.Year );
                        string time = string.Format( "{0}", DT.ToShortTimeString() );

                        GALMELIN_Operations.UpdateTableField( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], "ModifiedDate", date, "ProposalNum", lineitem.ProposalNum );
                        GALMELIN_Operations.UpdateTableField( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], "ModifiedTime", time, "ProposalNum", lineitem.ProposalNum );

                        // Child 11 of the row should be the design timer stack; the name check
                        // keeps a different layout from being changed. Completing the row shows
                        // the timer at full opacity and lets it take clicks.
                        if ( SP.Children[ 11 ] is StackPanel tsp && tsp.Name == "ProposalTimerStack" )
                        {
                          tsp.Opacity = 1;
                          tsp.IsEnabled = true;
                          tsp.IsHitTestVisible = true;
                        }

                        // The in-memory item is updated too, so the background color computed
                        // below reflects the new status without a reload.
                        lineitem.ProposalStatus = "Completed";
                        if ( SP.Children[ 12 ] is ComboBox cb )
                        {
                          // Child 12 is the row's status combo box; index 3 is its Completed
                          // entry. The handler is detached so this update does not run the
                          // single-row status change again.
                          cb.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler( ProposalStatusCb_SelectionChanged1 );
                          cb.SelectedIndex = 3;   // Completed.
                          cb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler( ProposalStatusCb_SelectionChanged1 );
                        }

                        CB.Tag = new List<object>() { SP, lineitem };
                        // Recolors the row from the updated status; see
                        // GetBackgroundColorFromStatus for the color rules.
                        SP.Background = GetBackgroundColorFromStatus( lineitem );
                      }

                      else if ( lineitem.DesignService == "Graphics Request" )
                      {
                        GALMELIN_Operations.UpdateTableField( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], "PosterStatus", "Completed", "ProposalNum", lineitem.ProposalNum );

                        DateTime DT = GALMELIN_Operations.GetSQLServerTime();
                        string date = string.Format( "{0}/{1}/{2}", DT.Month, DT.Day, DT.Year );
                        string time = string.Format( "{0}", DT.ToShortTimeString() );

                        GALMELIN_Operations.UpdateTableField( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], "ModifiedDate", date, "ProposalNum", lineitem.ProposalNum );
                        GALMELIN_Operations.UpdateTableField( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], "ModifiedTime", time, "ProposalNum", lineitem.ProposalNum );

                        // Graphics rows use child 13 for the graphics timer stack and child 14 for
                        // their status combo box.
                        if ( SP.Children[ 13 ] is StackPanel gsp && gsp.Name == "GraphicsTimerStack" )
                        {
                          gsp.Opacity = 1;
                          gsp.IsEnabled = true;
                          gsp.IsHitTestVisible = true;
                        }

                        lineitem.GraphicsStatus = "Completed";
                        if ( SP.Children[ 14 ] is ComboBox cb )
                        {
                          cb.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged1 );
                          cb.SelectedIndex = 3;   // Completed
                          cb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged1 );
                        }

                        CB.Tag = new List<object>() { SP, lineitem };
                        SP.Background = GetBackgroundColorFromStatus( lineitem );
                      }
                    }
                  }
                }
              }
              break;
          }

          // The selection is cleared with the handler detached, so the reset does not call this
          // method again.
          CB.SelectionChanged -= new SelectionChangedEventHandler( CommandsCb_SelectionChanged );
          CB.SelectedIndex = -1;
          CB.SelectionChanged += new SelectionChangedEventHandler( CommandsCb_SelectionChanged );
        }
      }
    }

    /// <summary>
    /// After a Yes, reloads the row's proposal with its options, detail rows and KCD rows and opens
    /// it in a DesignServicesForm2 above the dashboard. The row StackPanel's Tag supplies only the
    /// ProposalNum; everything shown comes from fresh reads.
    /// </summary>
    private void PreviewProposalBtn_Click( object sender, RoutedEventArgs e )
    {
      if ( sender is Button Bttn && Bttn.Parent is StackPanel SP && SP.Tag is DesignServicesData lineitem )
      {
        // Sets the prompt wording from the service name. Any other service keeps Proposal Request,
        // and Poster Request is shown as Graphics Request.
        string rqst = "Proposal Request";
        switch( lineitem.DesignService )
        {
          case "Audit/Re-Lock":                   rqst = "Audit Request";  break;
          case "Proposal Request":                rqst = "Proposal Request";  break;
          case "Poster Request":                  rqst = "Graphics Request";  break;
          case "Graphics Request":                rqst = "Graphics Request";  break;
        }

        MessageBoxResult result = MessageBox.Show( string.Format( "Preview the {0} {1}?", rqst, lineitem.ProposalNum ), string.Format( "Preview {0}", rqst ), MessageBoxButton.YesNo, MessageBoxImage.Question );
        if ( result == MessageBoxResult.Yes )
        {
          _PreviewProposal = ( Bttn.Parent as StackPanel ).Tag as DesignServicesData;
          var proposalNum = _PreviewProposal.ProposalNum;
          // Re-reads the proposal. On null it waits through ThreadDelay and tries once more; a
          // second null ends the preview without a message.
          _PreviewProposal = GALMELIN_Operations.GetProposalByProposalNum( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], proposalNum );
          if ( _PreviewProposal == null )
          {
            Utilities.Utilities.ThreadDelay();
            _PreviewProposal = GALMELIN_Operations.GetProposalByProposalNum( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], proposalNum );
          }
          if( _PreviewProposal == null )
            return;

          // Options are read from the PDU instance's Proposals source, not from ProposalDataSource
          // under _ProposalsTableName like the other reads.
          _PreviewProposal = GALMELIN_Operations.GetProposalOptions( PDU.Instance.ProposalDataSource[ "Proposals" ][ "Options" ], _PreviewProposal );
          // Details and KCD rows use the same single retry. A null after the retry ends the
          // preview, while an empty list is accepted and leaves the existing list as it was.
          List<DesignTabData> PDTList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "Details" ], _PreviewProposal.ProposalNum );
          if ( PDTList == null )
          {
            Utilities.Utilities.ThreadDelay();
            PDTList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "Details" ], _PreviewProposal.ProposalNum );
          }
          if( PDTList == null )
            return;

          List<DesignTabData> KCDList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "KCD" ], _PreviewProposal.ProposalNum );
          if ( KCDList == null )
          {
            Utilities.Utilities.ThreadDelay();
            KCDList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "KCD" ], _PreviewProposal.ProposalNum );
          }
          if( KCDList == null )
            return;

          if ( _PreviewProposal != null )
          {
            if ( PDTList.Count > 0 )
            {
              // ManualStructuresList is rebuilt with keys "1", "2" and so on, in the order
              // returned; it is cleared first because Add on a key that is already present would
              // fail. Example: three detail rows give keys 1 to 3.
              _PreviewProposal.ManualStructuresList.Clear();
              int I = 1;
              foreach( var val in PDTList )
              {
                _PreviewProposal.ManualStructuresList.Add( I.ToString(), val );
                I++;
              }
            }

            if ( KCDList.Count > 0 )
            {
              _PreviewProposal.DesignTabDataList.Clear();
              int I = 1;
              foreach ( var val in KCDList )
              {
                // Empty budgets are shown as "---" in the preview; the change is made on the value
                // returned by Clone.
                var detail = val.Clone();
                if ( detail.Budget == string.Empty ) detail.Budget = "---";
                _PreviewProposal.DesignTabDataList.Add( I.ToString(), detail );
                I++;
              }
            }

            _PreviewProposal.Graphics = false;
            // PreviewPR is set before the form is built.
            PreviewPR = true;

            DesignServicesData DSD = _PreviewProposal;
            DSD.Graphics = false;
            string formtype = string.Empty;
            // Picks the form type from the service: Proposal for proposal requests, Graphics for
            // poster and graphics requests, AuditRelock for audits. Any other service leaves it
            // empty.
            switch( DSD.DesignService )
            {
              case Constants.ProposalRequest:                                       formtype = Constants.Proposal;  break;
              case Constants.PosterRequest: case Constants.GraphicsRequest:         formtype = Constants.Graphics;  break;
              case "Audit/Re-Lock":                    formtype = Constants.AuditRelock;  break;
            }

            var DSF = new DesignServicesForm2( _MainWindow, null, formtype, new List<FileInfo>(), true );
            // LoadingPR is true only while PopulateDesignServicesData fills the form, and is
            // cleared before the form is shown.
            DSF.LoadingPR = true;
            DSF.PopulateDesignServicesData( DSD, true );
            DSF.LoadingPR = false;
            // The preview is made topmost and the dashboard is not, so the preview stays in front.
            // Show is modeless, so this method returns at once.
            DSF.Topmost = true;
            this.Topmost = false;
            DSF.Show();
          }
        }
      }
    }

    /// <summary>
    /// Does the same confirmed reload as the preview, with the same retries and early returns.
    /// Instead of opening a form, it leaves the loaded proposal in _SelectedProposal, sets OpenPR
    /// and closes the dashboard.
    /// </summary>
    private void DuplicateProposalBtn_Click( object sender, RoutedEventArgs e )
    {
      if( sender is Button Bttn && Bttn.Parent is StackPanel SP && SP.Tag is DesignServicesData lineitem )
      {
        string rqst = "Proposal";
        switch ( lineitem.DesignService )
        {
          // Prompt wording. Unlike the preview, the fallback is "Proposal", and the Constants
          // names are used for proposal and graphics requests.
          case "Audit/Re-Lock":                   rqst = "Audit Request";  break;
          case "Proposal Request":                rqst = Constants.Proposal;  break;
          case "Poster Request":                  rqst = Constants.Graphics;  break;
          case "Graphics Request":                rqst = Constants.Graphics;  break;
        }

        MessageBoxResult result = MessageBox.Show( string.Format( "Close the Dashboard and duplicate the {0} {1}?", rqst, lineitem.ProposalNum ), string.Format( "Open Duplicate {0}", rqst ), MessageBoxButton.YesNo, MessageBoxImage.Question );
        if ( result == MessageBoxResult.Yes )
        {
          _SelectedProposal = ( Bttn.Parent as StackPanel ).Tag as DesignServicesData;
          var proposalNum = _SelectedProposal.ProposalNum;
          // Re-reads the proposal by number with one retry; a second null ends the command with
          // the dashboard still open.
          _SelectedProposal = GALMELIN_Operations.GetProposalByProposalNum( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], proposalNum );
          if ( _SelectedProposal == null )
          {
            Utilities.Utilities.ThreadDelay();
            _SelectedProposal = GALMELIN_Operations.GetProposalByProposalNum( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], proposalNum );
          }
          if ( _SelectedProposal == null )
            return;

          _SelectedProposal = GALMELIN_Operations.GetProposalOptions( PDU.Instance.ProposalDataSource[ "Proposals" ][ "Options" ], _SelectedProposal );
          List<DesignTabData> PDTList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "Details" ], _SelectedProposal.ProposalNum );
          if ( PDTList == null )
          {
            Utilities.Utilities.ThreadDelay();
            PDTList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "Details" ], _SelectedProposal.ProposalNum );
          }
          if ( PDTList == null )
            return;

          List<DesignTabData> KCDList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "KCD" ], _SelectedProposal.ProposalNum );
          if ( KCDList == null )
          {
            Utilities.Utilities.ThreadDelay();
            KCDList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "KCD" ], _SelectedProposal.ProposalNum );
          }
          if ( KCDList == null )
            return;

          if ( _SelectedProposal != null )
          {
            if ( PDTList.Count > 0 )
            {
              _SelectedProposal.ManualStructuresList.Clear();
              int I = 1;
              foreach ( var val in PDTList )
              {
                _SelectedProposal.ManualStructuresList.Add( I.ToString(), val );
                I++;
              }
            }

            if ( KCDList.Count > 0 )
            {
              // KCD rows are renumbered from "1" after clearing, and empty budgets are set to
              // "---", as in the preview.
              _SelectedProposal.DesignTabDataList.Clear();
              int I = 1;
              foreach ( var val in KCDList )
              {
                var detail = val.Clone();
                if ( detail.Budget == string.Empty )
                  detail.Budget = "---";

                _SelectedProposal.DesignTabDataList.Add( I.ToString(), detail );
                I++;
              }
            }

            _SelectedProposal.Graphics = false;
            OpenPR = true;
            // Close comes last, after OpenPR and _SelectedProposal are set, since they are the
            // only results this method leaves behind.
            this.Close();
          }
        }
      }
    }

    /// <summary>
    /// Picks the row color from both status fields and from whether ProjectName contains the test
    /// marker. On Hold is tested before Completed, so a row with one status On Hold and the other
    /// Completed gets the On Hold color. Example: ProposalStatus Completed on an ordinary project
    /// gives LightGreen, and with the marker LawnGreen. With neither status set, test rows are
    /// Yellow and the rest Transparent. ProjectName must not be null.
    /// </summary>
    private System.Windows.Media.Brush GetBackgroundColorFromStatus(DesignServicesData lineitem)
    {
      if( (lineitem.ProposalStatus == "On Hold" || lineitem.GraphicsStatus == "On Hold") && lineitem.ProjectName.Contains("TEST - DO NOT PROCESS") )
        return GraphicsHelper.Converter.GetBrushFromHexString( "#FFADB98A" );
      else if( (lineitem.ProposalStatus == "On Hold" || lineitem.GraphicsStatus == "On Hold") && !lineitem.ProjectName.Contains("TEST - DO NOT PROCESS") )
        return System.Windows.Media.Brushes.LightGray;
      else if( (lineitem.ProposalStatus == "Completed" || lineitem.GraphicsStatus == "Completed") && lineitem.ProjectName.Contains("TEST - DO NOT PROCESS") )
        return System.Windows.Media.Brushes.LawnGreen;
      else if ( ( lineitem.ProposalStatus == "Completed" || lineitem.GraphicsStatus == "Completed" ) && !lineitem.ProjectName.Contains( "TEST - DO NOT PROCESS" ) )
        return System.Windows.Media.Brushes.LightGreen;
      else
        return lineitem.ProjectName.Contains( "TEST - DO NOT PROCESS" ) ? System.Windows.Media.Brushes.Yellow : System.Windows.Media.Brushes.Transparent;
    }

    /// <summary>
    /// Swaps the clicked row's SortOrder with the row next to it and redraws the current page. The
    /// button Tag holds the direction string, the line item and the row panel, in that order; the
    /// direction is compared in upper case.
    /// </summary>
    private void MoveUpDownBtn_Click( object sender, RoutedEventArgs e )
    {
      if ( sender is Button Bttn && Bttn.Tag != null )
      {
        if ( Bttn.Tag is List<object> PTL )
        {
          string updown = ( PTL[ 0 ] as string ).ToUpper();
          DesignServicesData lineitem = PTL[ 1 ] as DesignServicesData;
          StackPanel SP = PTL[ 2 ] as StackPanel;

          // ======= MOVE_DOWN / MOVE_UP ====================================================================

          if ( updown == "UP" )
          {
            // Moving up stops at SortOrder 1. Otherwise the first item found holding SortOrder - 1
            // takes the old value. Example: moving 4 up gives the item at 3 the value 4, and this
            // item then gets 3.
            if ( lineitem.SortOrder - 1 >= 1 )
            {
              int from = lineitem.SortOrder;
              int to = lineitem.SortOrder - 1;
              foreach ( var item in _DashboardLines )
              {
                if ( item.SortOrder == to )
                {
                  item.SortOrder = from;
                  break;
                }
              }

              lineitem.SortOrder = to;
              PopulateRequestsScroller( _MainWindow, _PageNumber, false );
            }
          }
          else if ( updown == "DOWN" )
          {
            // Moving down is refused for the item that holds the highest SortOrder in
            // _DashboardLines; otherwise the first item holding SortOrder + 1 takes the old value.
            int lastSortOrder = GetLastSortOrder();

            if ( lineitem.SortOrder != lastSortOrder )
            {
              int from = lineitem.SortOrder;
              int to = lineitem.SortOrder + 1;
              foreach ( var item in _DashboardLines )
              {
                if ( item.SortOrder == to )
                {
                  item.SortOrder = from;
                  break;
                }
              }

              lineitem.SortOrder = to;
              PopulateRequestsScroller( _MainWindow, _PageNumber, false );
            }
          }

          PopulateRequestsScroller( _MainWindow, _PageNumber, false );
        }
      }
    }

    /// <summary>
    /// Returns the highest SortOrder in _DashboardLines. It returns 0 when the list is empty or
    /// every SortOrder is 0 or less.
    /// </summary>
    private int GetLastSortOrder()
    {
      int LastSortOrder = 0;
      foreach ( var item in _DashboardLines )
      {
        if ( item.SortOrder > LastSortOrder )
          LastSortOrder = item.SortOrder;
      }

      return LastSortOrder;
    }

    /// <summary>
    /// Reads the button Tag, which must be a two-item list holding a direction string and a line
    /// item, and loads that proposal's time data from _TimeTableName, retrying once on null.
    /// </summary>
    private void SetTimerBtn_Click( object sender, RoutedEventArgs e )
    {
      if( sender is Button && ( sender as Button ).Tag != null && _QuavivanUser )
      {
        Button T = sender as Button;
        if( T.Tag is List<object> LO && LO.Count == 2 )
        {
          string startstop = string.Empty;
          if ( LO[ 0 ] is string s ) startstop = s;

          DesignServicesData td = new DesignServicesData();
          // If slot 1 is not a line item, a new empty DesignServicesData is used and looked up by
          // its ProposalNum.
          if ( LO[ 1 ] is DesignServicesData dsd ) td = dsd;
          // The result is stored on the line item itself, so the row's object keeps the fetched
          // time data.
          td.TimeData = GALMELIN_Operations.GetTimeDataForProposal( _TimeTableName, td.ProposalNum );
          if ( td.TimeData == null )
          {
            Utilities.Utilities.ThreadDelay();
            td.TimeData = GALMELIN_Operations.GetTimeDataForProposal( _TimeTableName, td.ProposalNum );
          }

          switch ( startstop.ToUpper() )
          {
            case "START": break;
            case "STOP":  break;
          }
        }
      }
    }

    /// <summary>
    /// Opens a modal TimerWindow for design time on the row's line item, only when the user flag is
    /// set; GfxTimerBtn_Click does the same for graphics time.
    /// </summary>
    private void TimerBtn_Click( object sender, RoutedEventArgs e )
    {
      if ( sender is Button && ( sender as Button ).Tag != null && _QuavivanUser )
      {
        if ( ( sender as Button ).Tag is DesignServicesData dsd )
        {
          TimerWindow TW = new TimerWindow( _MainWindow, dsd, TimeDataEnum.Design );
          TW.ShowDialog();
        }
      }
    }

    /// <summary>
    /// Same as TimerBtn_Click, but the window is opened with TimeDataEnum.Graphics.
    /// </summary>
    private void GfxTimerBtn_Click( object sender, RoutedEventArgs e )
    {
      if ( sender is Button && ( sender as Button ).Tag != null && _QuavivanUser )
      {
        if ( ( sender as Button ).Tag is DesignServicesData dsd )
        {
          TimerWindow TW = new TimerWindow( _MainWindow, dsd, TimeDataEnum.Graphics );
          TW.ShowDialog();
        }
      }
    }

    /// <summary>
    /// After a Yes, reloads the proposal and checks that its detail and KCD rows can be read. It
    /// then opens ProposalConvertor modally and reruns the search on the current page. The two
    /// lists serve only as a check that the database can be reached; the converter gets only the
    /// reloaded line item.
    /// </summary>
    private void CTPBtn_Click( object sender, RoutedEventArgs e )
    {
      var lineitem = ( sender as Button ).Tag as DesignServicesData;

      if ( sender is Button && ( sender as Button ).Tag != null && ( sender as Button ).Tag is DesignServicesData )
      {
        MessageBoxResult result = MessageBox.Show( string.Format( "Create a Graphics Request from the Proposal {0}?", lineitem.ProposalNum ), "Create Graphics Request", MessageBoxButton.YesNo, MessageBoxImage.Question );
        if ( result == MessageBoxResult.Yes )
        {
          var proposalNum = lineitem.ProposalNum;
          lineitem = GALMELIN_Operations.GetProposalByProposalNum( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], proposalNum );
          if ( lineitem == null )
          {
            Utilities.Utilities.ThreadDelay();
            lineitem = GALMELIN_Operations.GetProposalByProposalNum( ProposalDataSource[ _ProposalsTableName ][ "Proposals" ], proposalNum );
          }
          if ( lineitem != null )
          {
            bool OK = true;

            List<DesignTabData> PDTList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "Details" ], lineitem.ProposalNum );
            if ( PDTList == null )
            {
              Utilities.Utilities.ThreadDelay();
              PDTList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "Details" ], lineitem.ProposalNum );
            }
            // A failed read sets ErrorMessage and blocks the converter, but the KCD read still
            // runs.
            if ( PDTList == null )
            {
              // Error accessing database
              ErrorMessage = "GetProposalDetails Error. Unable to connect to the Quavivan database server.";
              OK = false;
            }

            List<DesignTabData> KCDList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "KCD" ], lineitem.ProposalNum );
            if ( KCDList == null )
            {
              Utilities.Utilities.ThreadDelay();
              KCDList = GALMELIN_Operations.GetProposalDetails( ProposalDataSource[ _ProposalsTableName ][ "KCD" ], lineitem.ProposalNum );
            }
            if ( KCDList == null )
            {
              // Error accessing database
              ErrorMessage = "GetProposalDetails Error. Unable to connect to the Quavivan database server.";
              OK = false;
            }

            if(OK)
            {
              ProposalConvertor PC = new ProposalConvertor( _MainWindow, lineitem );
              PC.ShowDialog();
              // Runs only after the modal converter closes, so the refreshed results include what
              // it produced.
              RequestSearch( _PageNumber );
            }
          }
        }
      }
    }

    /// <summary>
    /// Refills cb with one ComboBoxItem per entry, in list order; the Completed entry is light
    /// green and the others white. With RemoveAll set, entries whose Type is "All" are left out.
    /// Returns the same combo box it was given.
    /// </summary>
    private ComboBox PopulateStatusComboBox(ComboBox cb, List<ListType> data, bool RemoveAll = false)
    {
      cb.Items.Clear();
      foreach( ListType I in data )
      {
        if ( RemoveAll && I.Type.ToString() == "All" )
          continue;

        ComboBoxItem cbi = new ComboBoxItem()
        {
          Content = I.Type,
          Background = ( I.Type.ToString() == "Completed" ? System.Windows.Media.Brushes.LightGreen : System.Windows.Media.Brushes.White )
        };

        cb.Items.Add( cbi );
      }

      return cb;
    }

    /// <summary>
    /// Shows only the status filter that fits the chosen service and resets the hidden filter to
    /// index 0 with its handler detached, so the reset does not start its own search. Audit uses
    /// the proposal status filter; All hides and resets both. A single search on page 1 follows.
    /// </summary>
    private void DesignServiceCb_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      switch ( DesignServiceCb.SelectedIndex )
      {
        case 0: // All
          ProposalStatusHStack.Visibility = Visibility.Hidden;
          GraphicsStatusHStack.Visibility = Visibility.Hidden;
          ProposalStatusCb.SelectionChanged -= new SelectionChangedEventHandler( ProposalStatusCb_SelectionChanged );
          GraphicsStatusCb.SelectionChanged -= new SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged );
          ProposalStatusCb.SelectedIndex = 0;
          GraphicsStatusCb.SelectedIndex = 0;
          ProposalStatusCb.SelectionChanged += new SelectionChangedEventHandler( ProposalStatusCb_SelectionChanged );
          GraphicsStatusCb.SelectionChanged += new SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged );
          break;

        case 1: // Proposal Request
          ProposalStatusHStack.Visibility = Visibility.Visible;
          GraphicsStatusHStack.Visibility = Visibility.Hidden;
          GraphicsStatusCb.SelectionChanged -= new SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged );
          GraphicsStatusCb.SelectedIndex = 0;
          GraphicsStatusCb.SelectionChanged += new SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged );
          break;

        case 2: // Graphics Request
          ProposalStatusHStack.Visibility = Visibility.Hidden;
          GraphicsStatusHStack.Visibility = Visibility.Visible;
          ProposalStatusCb.SelectionChanged -= new SelectionChangedEventHandler( ProposalStatusCb_SelectionChanged );
          ProposalStatusCb.SelectedIndex = 0;
          ProposalStatusCb.SelectionChanged += new SelectionChangedEventHandler( ProposalStatusCb_SelectionChanged );
          break;

        case 3: // Audit/Re-Lock
          ProposalStatusHStack.Visibility = Visibility.Visible;
          GraphicsStatusHStack.Visibility = Visibility.Hidden;
          GraphicsStatusCb.SelectionChanged -= new SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged );
          GraphicsStatusCb.SelectedIndex = 0;
          GraphicsStatusCb.SelectionChanged += new SelectionChangedEventHandler( GraphicsStatusCb_SelectionChanged );
          break;
      }

      // Any service change restarts the results at page 1 instead of the current page.
      _PageNumber = 1;
      RequestSearch( _PageNumber );
    }

    /// <summary>
    /// Changing the proposal status filter reruns the search from page 1.
    /// </summary>
    private void ProposalStatusCb_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      _PageNumber = 1;
      RequestSearch( _PageNumber );
    }


  }
}
