/*
 * Lets a developer view and edit the PlayViewerApplication version record. PopulateFields reads
 * the row keyed "Consumer" from the Operations server into the text boxes and keeps a copy of it.
 * Apply writes the edited record to both servers. The Apply, Submit and Reset buttons are built
 * from these two calls. Hovering a text box shows the stored value from the kept copy, so edits
 * can be compared with it. Unlike the PM window, this one has no BOM or force-update fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SQLTables;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using MySql.Data;
using MySql.Data.MySqlClient;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.AppControl
{
  /// <summary>
  /// Interaction logic for PVAppControlWindow.xaml
  /// </summary>
  public partial class PVAppControlWindow : Window
  {
    private MainWindow _MainWindow;
    /// <summary>
    /// Holds the last record read by PopulateFields. The hover handler shows these values, so they
    /// stay as stored until the next reload.
    /// </summary>
    private ApplicationDBVersion PlayViewerApplicationData = new ApplicationDBVersion();

    private string PV_AppDataTable = "PlayViewerApplication";

    private PlayDesignerUser _UserInformation = new PlayDesignerUser();

    public PVAppControlWindow(MainWindow mw)
    {
      InitializeComponent();
      _MainWindow = mw;
      // Anyone but the developer account gets a read-only view: the inputs and buttons are dimmed
      // and ignore the mouse and keyboard, but the values are still loaded and shown.
      if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
      {
        ButtonStack.Opacity = 0.2;
        ButtonStack.IsHitTestVisible = false;
        ButtonStack.IsEnabled = false;

        MainStack.IsHitTestVisible = false;
        MainStack.IsEnabled = false;
        MainStack.Opacity = 0.5;
      }
      PopulateFields();
    }

    private void PopulateFields()
    {
      // The base filename is fixed here rather than read from the database. GenerateFilename_Click
      // builds on it.
      AppBaseFilenameTb.Text = "PVU";

      // This file reads the Consumer row only from Operations. The Quavivan copy written in Apply
      // is never read back here.
      PlayViewerApplicationData = GALMELIN_Operations.GetApplicationDBVersion(PV_AppDataTable, "Consumer");

      DescriptionTb.Text = PlayViewerApplicationData.Description;
      VersionTb.Text = PlayViewerApplicationData.Application_Version;
      AlphaTb.Text = PlayViewerApplicationData.Alpha;
      UpdatedTb.Text = PlayViewerApplicationData.Application_Updated;
      PreviousFilenameTb.Text = PlayViewerApplicationData.Previous_Filename;
      CurrentFilenameTb.Text = PlayViewerApplicationData.Application_Filename;
      FileSizeTb.Text = PlayViewerApplicationData.Application_Update_Size;
    }

    private void GenerateFilename_Click(object sender, RoutedEventArgs e)
    {
      // Joins the base and the version with no separator: version "2.1" gives "PVU2.1.exe".
      // Nothing is saved until Apply runs.
      CurrentFilenameTb.Text = string.Format("{0}{1}.exe", AppBaseFilenameTb.Text.Trim(), VersionTb.Text.Trim());
    }

    private void Apply()
    {
      // This guard backs up the disabled controls. For any other user nothing is written, so
      // Submit only closes the window and Apply only reloads.
      if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
        return;
      ApplicationDBVersion NewApplicationData = new ApplicationDBVersion()
      {
        Description = DescriptionTb.Text.Trim(),
        Application_Version = VersionTb.Text,
        Alpha = AlphaTb.Text.Trim(),
        Application_Updated = UpdatedTb.Text.Trim(),
        Previous_Filename = PreviousFilenameTb.Text.Trim(),
        Application_Filename = CurrentFilenameTb.Text.Trim(),
        Application_Update_Size = FileSizeTb.Text.Trim()
      };

      // The same record is written to both servers, Operations first, then Quavivan, under the
      // same table name.
      GALMELIN_Operations.UpdateApplicationDBAppData(NewApplicationData, PV_AppDataTable);
      GALMELIN_Quavivan.UpdateApplicationDBAppData(NewApplicationData, PV_AppDataTable);
    }

    private void ApplyBtn_Click(object sender, RoutedEventArgs e)
    {
      Apply();
      // Reloading after the write refreshes PlayViewerApplicationData, so the hover text then
      // matches the values just saved.
      PopulateFields();
    }

    private void SubmitBtn_Click(object sender, RoutedEventArgs e)
    {
      Apply();
      // Closes whether or not Apply wrote anything.
      this.Close();
    }

    private void UpdateMessageTb_MouseEnter(object sender, MouseEventArgs e)
    {
      // Only the seven record fields are mapped to hover text. Any other TextBox name leaves
      // MessageTb unchanged.
      if (sender is TextBox)
      {
        TextBox TB = sender as TextBox;
        switch (TB.Name)
        {
          case "DescriptionTb":
            MessageTb.Text = PlayViewerApplicationData.Description;
            break;
          case "VersionTb":
            MessageTb.Text = PlayViewerApplicationData.Application_Version;
            break;
          case "AlphaTb":
            MessageTb.Text = PlayViewerApplicationData.Alpha;
            break;
          case "UpdatedTb":
            MessageTb.Text = PlayViewerApplicationData.Application_Updated;
            break;
          case "PreviousFilenameTb":
            MessageTb.Text = PlayViewerApplicationData.Previous_Filename;
            break;
          case "CurrentFilenameTb":
            MessageTb.Text = PlayViewerApplicationData.Application_Filename;
            break;
          case "FileSizeTb":
            MessageTb.Text = PlayViewerApplicationData.Application_Update_Size;
            break;
        }
      }
    }

    private void UpdateMessageTb_MouseLeave(object sender, MouseEventArgs e)
    {
      MessageTb.Text = String.Empty;
    }

    private void ResetBtn_Click(object sender, RoutedEventArgs e)
    {
      string caption = String.Format("Are you sure you want to reset all fields to the current database values?");
      MessageBoxResult result = MessageBox.Show(caption, "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question);
      if (result == MessageBoxResult.Yes)
      {
        // Throws away unsaved edits by reading the row again. Answering No keeps the edits.
        PopulateFields();
      }
    }
  }
}
