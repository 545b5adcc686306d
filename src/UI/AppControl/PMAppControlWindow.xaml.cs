/*
 * Lets a developer view and edit the version record for the PM application, the BOM filename
 * option and two force-update filenames. PopulateFields reads the record keyed "User" from the
 * Operations server into the text boxes and keeps a copy of it. Apply writes the edited values
 * back to both servers. The Apply, Submit and Reset buttons are built from these two calls.
 * Hovering a text box shows the stored value from the kept copy, so edits can be compared with
 * what is in the database.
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
  /// Interaction logic for PMAppControlWindow.xaml
  /// </summary>
  public partial class PMAppControlWindow : Window
  {
    private MainWindow _MainWindow;
    /// <summary>
    /// Holds the last record read by PopulateFields. The hover handler shows these values, so they
    /// stay as stored, not as edited, until the next reload.
    /// </summary>
    private ApplicationDBVersion PMApplicationData = new ApplicationDBVersion();

    private string PM_AppDataTable = "PurchaseManagerApplication";
    /// <summary>
    /// The table name is decrypted once, when the window is created. It names the table whose
    /// force-update values PopulateFields reads and Apply writes.
    /// </summary>
    private string PD_AppDataTable = Security.Decrypt("PLKHQ+0hOgvaV3nuNRlooqfm90wn5/xC9+Huma6z+Zg=", GALMELIN_Quavivan.Salt);

    private PlayDesignerUser _UserInformation = new PlayDesignerUser();

    public PMAppControlWindow(MainWindow mw)
    {
      InitializeComponent();
      _MainWindow = mw;
      // Anyone but the developer account gets a read-only view: the inputs and buttons are dimmed
      // and stop taking mouse and keyboard input, but the fields are still filled so the values can be read.
      if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
      {
        ButtonStack.Opacity = 0.2;
        ButtonStack.IsHitTestVisible = false;
        ButtonStack.IsEnabled = false;

        MainStack.IsHitTestVisible = false;
        MainStack.IsEnabled = false;
        MainStack.Opacity = 0.5;
      }
      // Runs only after _MainWindow is set, because PopulateFields reads the BOM filename from its
      // options.
      PopulateFields();
    }

    private void PopulateFields()
    {
      // The base filename is fixed here rather than read from the database, and
      // GenerateFilename_Click builds on it.
      AppBaseFilenameTb.Text = "PM_";

      PMApplicationData = GALMELIN_Operations.GetApplicationDBVersion(PM_AppDataTable, "User");

      DescriptionTb.Text = PMApplicationData.Description;
      VersionTb.Text = PMApplicationData.Application_Version;
      AlphaTb.Text = PMApplicationData.Alpha;
      UpdatedTb.Text = PMApplicationData.Application_Updated;
      PreviousFilenameTb.Text = PMApplicationData.Previous_Filename;
      CurrentFilenameTb.Text = PMApplicationData.Application_Filename;
      FileSizeTb.Text = PMApplicationData.Application_Update_Size;
      BOMFilenameTb.Text = _MainWindow.PM_Options.BOMFilename;

      // The force-update filenames come from a separate read through the Quavivan class, not from
      // the Operations record above.
      VersionType pVersionType = PurchaseManager.Utilities.GALMELIN_Quavivan.GetPDApplicationData(PD_AppDataTable);
      ForceUpdateFilenameTb.Text = pVersionType.RemoteForceUpdate;
      ForceUpdateDevFilenameTb.Text = pVersionType.DevForceUpdate;
    }

    private void GenerateFilename_Click(object sender, RoutedEventArgs e)
    {
      // Joins the base and the version with no separator: base "PM_" and version "1.4.2" give
      // "PM_1.4.2.exe". Nothing is saved until Apply runs.
      CurrentFilenameTb.Text = string.Format("{0}{1}.exe", AppBaseFilenameTb.Text.Trim(), VersionTb.Text.Trim());
    }

    private void Apply()
    {
      // This guard backs up the disabled controls. For any other user Apply writes nothing, so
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

      // The same record goes to both servers, Operations first, then Quavivan.
      GALMELIN_Operations.UpdateApplicationDBAppData(NewApplicationData, PM_AppDataTable);
      GALMELIN_Quavivan.UpdateApplicationDBAppData(NewApplicationData, PM_AppDataTable);

      // The in-memory option is updated as well, so the open main window sees the new BOM filename
      // without rereading it. The database copy goes only to the Operations options row with ID 1.
      _MainWindow.PM_Options.BOMFilename = BOMFilenameTb.Text.Trim();

      GALMELIN_Operations.UpdateTableField(PDU.Instance.PM_OptionsTableName, "BOMFilename", BOMFilenameTb.Text.Trim(), "ID", "1");

      // Both force-update boxes go to the Quavivan row whose User column is "PMForceUpdate": the
      // remote value into Previous_Filename and the dev value into Application_Filename.
      GALMELIN_Quavivan.UpdateTableField(PD_AppDataTable, "Previous_Filename", ForceUpdateFilenameTb.Text.Trim(), "User", "PMForceUpdate");
      GALMELIN_Quavivan.UpdateTableField(PD_AppDataTable, "Application_Filename", ForceUpdateDevFilenameTb.Text.Trim(), "User", "PMForceUpdate");
    }

    private void ApplyBtn_Click(object sender, RoutedEventArgs e)
    {
      Apply();
      // Reloading after the write refreshes PMApplicationData, so the hover text then shows the
      // values just saved.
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
            MessageTb.Text = PMApplicationData.Description;
            break;
          case "VersionTb":
            MessageTb.Text = PMApplicationData.Application_Version;
            break;
          case "AlphaTb":
            MessageTb.Text = PMApplicationData.Alpha;
            break;
          case "UpdatedTb":
            MessageTb.Text = PMApplicationData.Application_Updated;
            break;
          case "PreviousFilenameTb":
            MessageTb.Text = PMApplicationData.Previous_Filename;
            break;
          case "CurrentFilenameTb":
            MessageTb.Text = PMApplicationData.Application_Filename;
            break;
          case "FileSizeTb":
            MessageTb.Text = PMApplicationData.Application_Update_Size;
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
        // Throws away unsaved edits by reading the values again. Answering No keeps the edits.
        PopulateFields();
      }
    }
  }
}
