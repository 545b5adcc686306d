/*
 * Loads one application version record through GALMELIN_Quavivan, shows it in three columns of
 * text boxes (distributor, internal, developer) plus launcher, path, points and force-update
 * fields, and writes the edited values back. PopulateFields fills every box from the database and
 * keeps the loaded record in PlayDesignerApplicationData. The hover handlers read that record, so
 * the user can compare an edited box with the stored value. Plus/minus buttons and filename
 * buttons change only the boxes; nothing reaches the database until Apply runs from the Apply or
 * Submit button. The constructor sets tableName before calling PopulateFields, because
 * ProcessCryptoSBK reads from that table. Only the user whose name equals PDU.Instance.DevUser can
 * edit or save.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using StringHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PurchaseManager.UI.AppControl
{
   /// <summary>
   /// Interaction logic for PDAppControlWindow.xaml
   /// </summary>
   public partial class PDAppControlWindow : Window
   {
      /// <summary>
      /// Owner window. Its UserInformation.User_Name is checked twice: in the constructor to lock
      /// the controls, and in Apply to refuse writes.
      /// </summary>
      private MainWindow _MainWindow;
      /// <summary>
      /// Left unset unless the user declines to retry a failed read in PopulateFields. In that case
      /// it holds a fixed message that the caller can read after the window closes.
      /// </summary>
      public string ErrorMessage { get; set; }

      // PlayDesigner application reference data
      private VersionType PlayDesignerApplicationData = new VersionType();
      private PlayDesignerUser _UserInformation = new PlayDesignerUser();

      /// <summary>
      /// Table that ProcessCryptoSBK reads and UpdateCryptoSBK writes. It is decrypted once in the
      /// constructor; until then it is empty, so nothing may call those two methods before the
      /// constructor assigns it.
      /// </summary>
      private string tableName = string.Empty;

      /// <summary>
      /// InitializeComponent must run first, because every later step touches named controls that
      /// only exist after the XAML is loaded.
      /// </summary>
      public PDAppControlWindow(MainWindow mw)
      {
         InitializeComponent();

         _MainWindow = mw;
         // Must be assigned before PopulateFields below, since PopulateFields ends by calling
         // ProcessCryptoSBK, which queries this table.
         tableName = Security.Decrypt("3pP1jttpnBp1BoRB6ucjUP/W8SB1f4E7dH3ngv0z+Wk=", Utilities.GALMELIN_Operations.Salt);
         
         // Users other than the developer user get both stacks dimmed and disabled, so they can
         // only view the values. Apply checks the same condition again, so a save from this window
         // also does nothing for them.
         if( _MainWindow.UserInformation.User_Name != PDU.Instance.DevUser )
         {
            ButtonStack.Opacity = 0.2;
            ButtonStack.IsHitTestVisible = false;
            ButtonStack.IsEnabled = false;

            MainStack.IsHitTestVisible = false;
            MainStack.IsEnabled = false;
            MainStack.Opacity = 0.5;
         }

         // Runs after the lock-out above. A failed, declined read inside PopulateFields therefore
         // only adds more disabling and never re-enables anything.
         PopulateFields();
      }

      /// <summary>
      /// Fills every box from the database and replaces PlayDesignerApplicationData, so it also
      /// serves as the reload for ResetBtn_Click and ApplyBtn_Click. Any unsaved edits in the boxes
      /// are overwritten.
      /// </summary>
      private void PopulateFields()
      {
         // Fixed prefixes that GenerateFilename_Click puts in front of the version and alpha text.
         // The user can edit them, but they are never saved, and each call here sets them back to
         // these literals.
         AppBaseFilenameTb.Text = "PD_Update";
         AppLauncherFilenameTb.Text = "PlayDesignerLauncher_";

         // A null result means the read failed. The loop below keeps PlayDesignerApplicationData
         // unchanged until a non-null record arrives.
         VersionType loadedData = GALMELIN_Quavivan.GetPlayDesignerApplicationData(PDU.Instance.PlayDesignerApplicationTableName);
         // Retries while the user asks to. Declining leaves the fields as they are and makes the
         // window read-only, since there is no record to save from.
         while (loadedData == null)
         {
            MessageBoxResult retry = MessageBox.Show("The application data could not be read. Try again?", "Application Data", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (retry != MessageBoxResult.Yes)
            {
               ErrorMessage = "The application data could not be read.";
               ButtonStack.IsHitTestVisible = false;
               ButtonStack.IsEnabled = false;
               MainStack.IsHitTestVisible = false;
               MainStack.IsEnabled = false;
               return;
            }

            // Pauses before the next attempt, so an immediate retry does not hit the same failure
            // at once.
            Utilities.Utilities.ThreadDelay();

            loadedData = GALMELIN_Quavivan.GetPlayDesignerApplicationData(PDU.Instance.PlayDesignerApplicationTableName);
         }
         // Replaced only after a successful read. The hover handler reads this field, so it always
         // shows the values from the last successful load, not what is typed in the boxes.
         PlayDesignerApplicationData = loadedData;

         (string RemoteForceUpdate, string DevForceUpdate) = GALMELIN_Quavivan.GetPlayDesignerForceUpdateData(PDU.Instance.PlayDesignerApplicationTableName);
         // The force-update names overwrite the record's values only when both are non-empty. If
         // either is empty, both keep whatever the main record already held.
         if(RemoteForceUpdate != string.Empty && DevForceUpdate != string.Empty)
         {
            PlayDesignerApplicationData.RemoteForceUpdate = RemoteForceUpdate;
            PlayDesignerApplicationData.DevForceUpdate = DevForceUpdate;
         }

         // The stored value is compared in upper case, so "on", "On" and "ON" all set the switch.
         // Any other text leaves the switch as it was, which after a reset can be the value from
         // before.
         if (PlayDesignerApplicationData.Points.ToUpper() == "OFF")
         {
            PointsSwitch.IsChecked = false;
         }
         else if (PlayDesignerApplicationData.Points.ToUpper() == "ON")
         {
            PointsSwitch.IsChecked = true;
         }

         FSTb.Text = PlayDesignerApplicationData.Freestanding_Multiplier.ToString();
         SFTb.Text = PlayDesignerApplicationData.SiteFurnishings_Multiplier.ToString();

         // Distributor column. Its custom-data and roto-data boxes are not filled here, but their
         // plus/minus cases below read and write them.
         DistributorVerTb.Text = PlayDesignerApplicationData.Rep_Application_Version;
         DistributorAlphaTb.Text = PlayDesignerApplicationData.Application_Alpha;
         DistributorTimestampTb.Text = PlayDesignerApplicationData.Application_Updated;
         DistributorFilenameTb.Text = PlayDesignerApplicationData.Rep_Application_Filename;
         DistributorFileSizeTb.Text = PlayDesignerApplicationData.Rep_Application_FileSize;
         DistributorComponentDataTb.Text = PlayDesignerApplicationData.ComponentDataVersion;
         DistributorFreightDataTb.Text = PlayDesignerApplicationData.FreightDataVersion;
         DistributorFillerDataTb.Text = PlayDesignerApplicationData.FillerDataVersion;
         DistributorColorDataTb.Text = PlayDesignerApplicationData.ColorDataVersion;
         DistributorMateTypeRulesTb.Text = PlayDesignerApplicationData.MateTypeRulesVersion;
         DistributorReplacementLogTb.Text = PlayDesignerApplicationData.ReplacementLogVersion;
         DistributorRevisionNotesTb.Text = PlayDesignerApplicationData.RevisionNotesVersion;
         DistributorAXDataTb.Text = PlayDesignerApplicationData.AXDataVersion;

         // Internal column. The revision-notes and AX-data boxes below take the same shared record
         // values as the distributor column, so the three columns start equal for those two items.
         InternalVerTb.Text = PlayDesignerApplicationData.Internal_Application_Version;
         InternalAlphaTb.Text = PlayDesignerApplicationData.Internal_Alpha;
         InternalTimestampTb.Text = PlayDesignerApplicationData.Internal_Application_Date;
         InternalFilenameTb.Text = PlayDesignerApplicationData.Internal_Application_Filename;
         InternalFileSizeTb.Text = PlayDesignerApplicationData.Internal_Application_FileSize;
         InternalComponentDataTb.Text = PlayDesignerApplicationData.ComponentDataInternalVersion;
         InternalFreightDataTb.Text = PlayDesignerApplicationData.FreightDataInternalVersion;
         InternalFillerDataTb.Text = PlayDesignerApplicationData.FillerDataInternalVersion;
         InternalColorDataTb.Text = PlayDesignerApplicationData.ColorDataInternalVersion;
         InternalMateTypeRulesTb.Text = PlayDesignerApplicationData.MateTypeRulesInternalVersion;
         InternalReplacementLogTb.Text = PlayDesignerApplicationData.ReplacementLogInternalVersion;
         InternalRevisionNotesTb.Text = PlayDesignerApplicationData.RevisionNotesVersion;
         InternalCustomDataTb.Text = PlayDesignerApplicationData.CustomDataInternalVersion;
         InternalRotoDataTb.Text = PlayDesignerApplicationData.RotoDataInternalVersion;
         InternalAXDataTb.Text = PlayDesignerApplicationData.AXDataVersion;

         // Developer column. Like the internal column, it shows the shared RevisionNotesVersion
         // and AXDataVersion values.
         DeveloperVerTb.Text = PlayDesignerApplicationData.IT_Application_Version;
         DeveloperAlphaTb.Text = PlayDesignerApplicationData.IT_Alpha;
         DeveloperTimestampTb.Text = PlayDesignerApplicationData.IT_Application_Date;
         DeveloperFilenameTb.Text = PlayDesignerApplicationData.IT_Application_Filename;
         DeveloperFileSizeTb.Text = PlayDesignerApplicationData.IT_Application_FileSize;
         DeveloperComponentDataTb.Text = PlayDesignerApplicationData.ComponentDataITVersion;
         DeveloperFreightDataTb.Text = PlayDesignerApplicationData.FreightDataITVersion;
         DeveloperFillerDataTb.Text = PlayDesignerApplicationData.FillerDataITVersion;
         DeveloperColorDataTb.Text = PlayDesignerApplicationData.ColorDataITVersion;
         DeveloperMateTypeRulesTb.Text = PlayDesignerApplicationData.MateTypeRulesITVersion;
         DeveloperReplacementLogTb.Text = PlayDesignerApplicationData.ReplacementLogITVersion;
         DeveloperRevisionNotesTb.Text = PlayDesignerApplicationData.RevisionNotesVersion;
         DeveloperCustomDataTb.Text = PlayDesignerApplicationData.CustomDataITVersion;
         DeveloperRotoDataTb.Text = PlayDesignerApplicationData.RotoDataITVersion;
         DeveloperAXDataTb.Text = PlayDesignerApplicationData.AXDataVersion;

         // Launcher fields are a separate group. GenerateFilename_Click builds their filename from
         // AppLauncherFilenameTb and the launcher version only, with no alpha.
         LauncherVerTb.Text = PlayDesignerApplicationData.Launcher_Version;
         LauncherDateTb.Text = PlayDesignerApplicationData.Launcher_Date;
         LauncherFilenameTb.Text = PlayDesignerApplicationData.Launcher_Filename;
         LauncherFileSizeTb.Text = PlayDesignerApplicationData.Launcher_FileSize;

         XMLPathInternal.Text = PlayDesignerApplicationData.Internal_XML_Path;
         XMLPatDeveloper.Text = PlayDesignerApplicationData.IT_XML_Path;

         UpdatePathInternal.Text = PlayDesignerApplicationData.Update_Path_Internal;
         UpdatePathDeveloper.Text = PlayDesignerApplicationData.Update_Path_IT;

         // These hold the force-update values, either merged in above or taken from the record.
         // Apply writes them both into the record and into the row whose User column is
         // "ForceUpdate".
         DistributorForceUpdateFilenameTb.Text = PlayDesignerApplicationData.RemoteForceUpdate;
         DeveloperForceUpdateFilenameTb.Text = PlayDesignerApplicationData.DevForceUpdate;

         // Runs last and needs tableName. It is skipped when the read loop above returns early.
         ProcessCryptoSBK();
      }

      /// <summary>
      /// Increments or decrements one data version box, chosen by the button's Tag. The tag is a
      /// case name followed by one direction character, for example "IntFillerData+" or
      /// "IntFillerData-".
      /// </summary>
      private void PlusMinusBtn_Click(object sender, RoutedEventArgs e)
      {
         if (sender is Button)
         {
            Button b = sender as Button;
            if (b != null)
            {
               // Buttons without a string tag are ignored. A tag that matches no case below also
               // changes nothing.
               if (b.Tag != null && b.Tag is string)
               {
                  // The tag must have at least one character, since Substring(0, Tail - 1) needs
                  // Tail >= 1. For "DevAXData-", Tail is 10, tab is "DevAXData" and dir is "-".
                  int Tail = b.Tag.ToString().Length;
                  string tab = b.Tag.ToString().Substring(0, Tail - 1);
                  // Only "+" increments. Any other final character takes the decrement path.
                  string dir = b.Tag.ToString().Substring(Tail - 1, 1);

                  // Each case parses the box with Strings.ConvertVersionToInt, steps the number by
                  // one, and formats it back with Strings.ConvertVersionIntToString. The step only
                  // changes the box; the database is untouched until Apply.
                  switch (tab)
                  {
                     // Distributor cases change only their own box, except DistRevisionNotes and
                     // DistAXData, which also copy the result to the internal and developer
                     // columns.
                     case "DistComponentData":
                        int DistComponentData = Strings.ConvertVersionToInt(DistributorComponentDataTb.Text);
                        if (dir == "+")
                        {
                           DistComponentData++;
                        }
                        else
                        {
                           // Decrementing stops at 10000, and the check tests the result, not the
                           // current value. From 10001, "-" gives 10000. From 10000, 9999 fails
                           // the test and the value stays 10000. Increment has no upper limit
                           // here.
                           if ((DistComponentData - 1) >= 10000)
                           {
                              DistComponentData--;
                           }
                        }

                        // The integer goes back through the formatter, so the box always shows the
                        // formatted form, even if it was typed differently.
                        DistributorComponentDataTb.Text = Strings.ConvertVersionIntToString(DistComponentData);
                        break;

                     case "DistFreightData":
                        int DistFreightData = Strings.ConvertVersionToInt(DistributorFreightDataTb.Text);
                        if (dir == "+")
                        {
                           DistFreightData++;
                        }
                        else
                        {
                           if ((DistFreightData - 1) >= 10000)
                           {
                              DistFreightData--;
                           }
                        }

                        DistributorFreightDataTb.Text = Strings.ConvertVersionIntToString(DistFreightData);
                        break;

                     case "DistFillerData":
                        int DistFillerData = Strings.ConvertVersionToInt(DistributorFillerDataTb.Text);
                        if (dir == "+")
                        {
                           DistFillerData++;
                        }
                        else
                        {
                           if ((DistFillerData - 1) >= 10000)
                           {
                              DistFillerData--;
                           }
                        }

                        DistributorFillerDataTb.Text = Strings.ConvertVersionIntToString(DistFillerData);
                        break;

                     case "DistColorData":
                        int DistColorData = Strings.ConvertVersionToInt(DistributorColorDataTb.Text);
                        if (dir == "+")
                        {
                           DistColorData++;
                        }
                        else
                        {
                           if ((DistColorData - 1) >= 10000)
                           {
                              DistColorData--;
                           }
                        }

                        DistributorColorDataTb.Text = Strings.ConvertVersionIntToString(DistColorData);
                        break;

                     case "DistMateTypeRules":
                        int DistMateTypeRules = Strings.ConvertVersionToInt(DistributorMateTypeRulesTb.Text);
                        if (dir == "+")
                        {
                           DistMateTypeRules++;
                        }
                        else
                        {
                           if ((DistMateTypeRules - 1) >= 10000)
                           {
                              DistMateTypeRules--;
                           }
                        }

                        DistributorMateTypeRulesTb.Text = Strings.ConvertVersionIntToString(DistMateTypeRules);
                        break;

                     case "DistReplacementLog":
                        int DistReplacementLog = Strings.ConvertVersionToInt(DistributorReplacementLogTb.Text);
                        if (dir == "+")
                        {
                           DistReplacementLog++;
                        }
                        else
                        {
                           if ((DistReplacementLog - 1) >= 10000)
                           {
                              DistReplacementLog--;
                           }
                        }

                        DistributorReplacementLogTb.Text = Strings.ConvertVersionIntToString(DistReplacementLog);
                        break;

                     // Revision notes are one value shared by all three columns, as the three
                     // writes below show.
                     case "DistRevisionNotes":
                        int DistRevisionNotes = Strings.ConvertVersionToInt(DistributorRevisionNotesTb.Text);
                        if (dir == "+")
                        {
                           DistRevisionNotes++;
                        }
                        else
                        {
                           if ((DistRevisionNotes - 1) >= 10000)
                           {
                              DistRevisionNotes--;
                           }
                        }

                        // Setting the distributor box also fires
                        // DistributorRevisionNotesTb_TextChanged, which copies the same text to
                        // the other two boxes. The explicit writes that follow leave them with the
                        // same result.
                        DistributorRevisionNotesTb.Text = Strings.ConvertVersionIntToString(DistRevisionNotes);
                        InternalRevisionNotesTb.Text = Strings.ConvertVersionIntToString(DistRevisionNotes);
                        DeveloperRevisionNotesTb.Text = Strings.ConvertVersionIntToString(DistRevisionNotes);
                        break;

                     case "DistCustomData":
                        int DistCustomData = Strings.ConvertVersionToInt(DistributorCustomDataTb.Text);
                        if (dir == "+")
                        {
                           DistCustomData++;
                        }
                        else
                        {
                           if ((DistCustomData - 1) >= 10000)
                           {
                              DistCustomData--;
                           }
                        }

                        DistributorCustomDataTb.Text = Strings.ConvertVersionIntToString(DistCustomData);
                        break;

                     case "DistRotoData":
                        int DistRotoData = Strings.ConvertVersionToInt(DistributorRotoDataTb.Text);
                        if (dir == "+")
                        {
                           DistRotoData++;
                        }
                        else
                        {
                           if ((DistRotoData - 1) >= 10000)
                           {
                              DistRotoData--;
                           }
                        }

                        DistributorRotoDataTb.Text = Strings.ConvertVersionIntToString(DistRotoData);
                        break;

                     // AX data is shared across the three columns in the same way as revision
                     // notes.
                     case "DistAXData":
                        int DistAXData = Strings.ConvertVersionToInt(DistributorAXDataTb.Text);
                        if (dir == "+")
                        {
                           DistAXData++;
                        }
                        else
                        {
                           if ((DistAXData - 1) >= 10000)
                           {
                              DistAXData--;
                           }
                        }

                        // This assignment fires DistributorAXDataTb_TextChanged, which also sets
                        // the internal and developer AX boxes to this text.
                        DistributorAXDataTb.Text = Strings.ConvertVersionIntToString(DistAXData);
                        InternalAXDataTb.Text = Strings.ConvertVersionIntToString(DistAXData);
                        DeveloperAXDataTb.Text = Strings.ConvertVersionIntToString(DistAXData);
                        break;

                     // Internal cases change only the internal box. An internal step is not copied
                     // to the other columns, but a later distributor step overwrites it for the
                     // shared items.
                     case "IntComponentData":
                        int IntComponentData = Strings.ConvertVersionToInt(InternalComponentDataTb.Text);
                        if (dir == "+")
                        {
                           IntComponentData++;
                        }
                        else
                        {
                           if ((IntComponentData - 1) >= 10000)
                           {
                              IntComponentData--;
                           }
                        }

                        InternalComponentDataTb.Text = Strings.ConvertVersionIntToString(IntComponentData);
                        break;

                     case "IntFreightData":
                        int IntFreightData = Strings.ConvertVersionToInt(InternalFreightDataTb.Text);
                        if (dir == "+")
                        {
                           IntFreightData++;
                        }
                        else
                        {
                           if ((IntFreightData - 1) >= 10000)
                           {
                              IntFreightData--;
                           }
                        }

                        InternalFreightDataTb.Text = Strings.ConvertVersionIntToString(IntFreightData);
                        break;

                     case "IntFillerData":
                        int IntFillerData = Strings.ConvertVersionToInt(InternalFillerDataTb.Text);
                        if (dir == "+")
                        {
                           IntFillerData++;
                        }
                        else
                        {
                           if ((IntFillerData - 1) >= 10000)
                           {
                              IntFillerData--;
                           }
                        }

                        InternalFillerDataTb.Text = Strings.ConvertVersionIntToString(IntFillerData);
                        break;

                     case "IntColorData":
                        int IntColorData = Strings.ConvertVersionToInt(InternalColorDataTb.Text);
                        if (dir == "+")
                        {
                           IntColorData++;
                        }
                        else
                        {
                           if ((IntColorData - 1) >= 10000)
                           {
                              IntColorData--;
                           }
                        }

                        InternalColorDataTb.Text = Strings.ConvertVersionIntToString(IntColorData);
                        break;

                     case "IntMateTypeRules":
                        int IntMateTypeRules = Strings.ConvertVersionToInt(InternalMateTypeRulesTb.Text);
                        if (dir == "+")
                        {
                           IntMateTypeRules++;
                        }
                        else
                        {
                           if ((IntMateTypeRules - 1) >= 10000)
                           {
                              IntMateTypeRules--;
                           }
                        }

                        InternalMateTypeRulesTb.Text = Strings.ConvertVersionIntToString(IntMateTypeRules);
                        break;

                     case "IntReplacementLog":
                        int IntReplacementLog = Strings.ConvertVersionToInt(InternalReplacementLogTb.Text);
                        if (dir == "+")
                        {
                           IntReplacementLog++;
                        }
                        else
                        {
                           if ((IntReplacementLog - 1) >= 10000)
                           {
                              IntReplacementLog--;
                           }
                        }

                        InternalReplacementLogTb.Text = Strings.ConvertVersionIntToString(IntReplacementLog);
                        break;

                     // Changes only the internal copy. Apply saves only
                     // DistributorRevisionNotesTb's text as RevisionNotesVersion, so a value set
                     // here alone is not stored.
                     case "IntRevisionNotes":
                        int IntRevisionNotes = Strings.ConvertVersionToInt(InternalRevisionNotesTb.Text);
                        if (dir == "+")
                        {
                           IntRevisionNotes++;
                        }
                        else
                        {
                           if ((IntRevisionNotes - 1) >= 10000)
                           {
                              IntRevisionNotes--;
                           }
                        }

                        InternalRevisionNotesTb.Text = Strings.ConvertVersionIntToString(IntRevisionNotes);
                        break;

                     case "IntCustomData":
                        int IntCustomData = Strings.ConvertVersionToInt(InternalCustomDataTb.Text);
                        if (dir == "+")
                        {
                           IntCustomData++;
                        }
                        else
                        {
                           if ((IntCustomData - 1) >= 10000)
                           {
                              IntCustomData--;
                           }
                        }

                        InternalCustomDataTb.Text = Strings.ConvertVersionIntToString(IntCustomData);
                        break;

                     case "IntRotoData":
                        int IntRotoData = Strings.ConvertVersionToInt(InternalRotoDataTb.Text);
                        if (dir == "+")
                        {
                           IntRotoData++;
                        }
                        else
                        {
                           if ((IntRotoData - 1) >= 10000)
                           {
                              IntRotoData--;
                           }
                        }

                        InternalRotoDataTb.Text = Strings.ConvertVersionIntToString(IntRotoData);
                        break;

                     case "IntAXData":
                        int IntAXData = Strings.ConvertVersionToInt(InternalAXDataTb.Text);
                        if (dir == "+")
                        {
                           IntAXData++;
                        }
                        else
                        {
                           if ((IntAXData - 1) >= 10000)
                           {
                              IntAXData--;
                           }
                        }

                        InternalAXDataTb.Text = Strings.ConvertVersionIntToString(IntAXData);
                        break;


                     // Developer cases change only the developer box, except DevCustomData and
                     // DevRotoData, which also copy to the internal column.
                     case "DevComponentData":
                        int DevComponentData = Strings.ConvertVersionToInt(DeveloperComponentDataTb.Text);
                        if (dir == "+")
                        {
                           DevComponentData++;
                        }
                        else
                        {
                           if ((DevComponentData - 1) >= 10000)
                           {
                              DevComponentData--;
                           }
                        }

                        DeveloperComponentDataTb.Text = Strings.ConvertVersionIntToString(DevComponentData);
                        break;

                     case "DevFreightData":
                        int DevFreightData = Strings.ConvertVersionToInt(DeveloperFreightDataTb.Text);
                        if (dir == "+")
                        {
                           DevFreightData++;
                        }
                        else
                        {
                           if ((DevFreightData - 1) >= 10000)
                           {
                              DevFreightData--;
                           }
                        }

                        DeveloperFreightDataTb.Text = Strings.ConvertVersionIntToString(DevFreightData);
                        break;

                     case "DevFillerData":
                        int DevFillerData = Strings.ConvertVersionToInt(DeveloperFillerDataTb.Text);
                        if (dir == "+")
                        {
                           DevFillerData++;
                        }
                        else
                        {
                           if ((DevFillerData - 1) >= 10000)
                           {
                              DevFillerData--;
                           }
                        }

                        DeveloperFillerDataTb.Text = Strings.ConvertVersionIntToString(DevFillerData);
                        break;

                     case "DevColorData":
                        int DevColorData = Strings.ConvertVersionToInt(DeveloperColorDataTb.Text);
                        if (dir == "+")
                        {
                           DevColorData++;
                        }
                        else
                        {
                           if ((DevColorData - 1) >= 10000)
                           {
                              DevColorData--;
                           }
                        }

                        DeveloperColorDataTb.Text = Strings.ConvertVersionIntToString(DevColorData);
                        break;

                     case "DevMateTypeRules":
                        int DevMateTypeRules = Strings.ConvertVersionToInt(DeveloperMateTypeRulesTb.Text);
                        if (dir == "+")
                        {
                           DevMateTypeRules++;
                        }
                        else
                        {
                           if ((DevMateTypeRules - 1) >= 10000)
                           {
                              DevMateTypeRules--;
                           }
                        }

                        DeveloperMateTypeRulesTb.Text = Strings.ConvertVersionIntToString(DevMateTypeRules);
                        break;

                     case "DevReplacementLog":
                        int DevReplacementLog = Strings.ConvertVersionToInt(DeveloperReplacementLogTb.Text);
                        if (dir == "+")
                        {
                           DevReplacementLog++;
                        }
                        else
                        {
                           if ((DevReplacementLog - 1) >= 10000)
                           {
                              DevReplacementLog--;
                           }
                        }

                        DeveloperReplacementLogTb.Text = Strings.ConvertVersionIntToString(DevReplacementLog);
                        break;

                     case "DevRevisionNotes":
                        int DevRevisionNotes = Strings.ConvertVersionToInt(DeveloperRevisionNotesTb.Text);
                        if (dir == "+")
                        {
                           DevRevisionNotes++;
                        }
                        else
                        {
                           if ((DevRevisionNotes - 1) >= 10000)
                           {
                              DevRevisionNotes--;
                           }
                        }

                        DeveloperRevisionNotesTb.Text = Strings.ConvertVersionIntToString(DevRevisionNotes);
                        break;

                     // Custom data is written to both the developer and internal boxes, so one
                     // developer step keeps those two columns equal.
                     case "DevCustomData":
                        int DevCustomData = Strings.ConvertVersionToInt(DeveloperCustomDataTb.Text);
                        if (dir == "+")
                        {
                           DevCustomData++;
                        }
                        else
                        {
                           if ((DevCustomData - 1) >= 10000)
                           {
                              DevCustomData--;
                           }
                        }

                        // The internal box takes the same formatted value. Apply then saves both
                        // CustomDataITVersion and CustomDataInternalVersion from them.
                        DeveloperCustomDataTb.Text = Strings.ConvertVersionIntToString(DevCustomData);
                        InternalCustomDataTb.Text = Strings.ConvertVersionIntToString(DevCustomData);
                        break;

                     // Roto data follows the same developer-to-internal copy as custom data.
                     case "DevRotoData":
                        int DevRotoData = Strings.ConvertVersionToInt(DeveloperRotoDataTb.Text);
                        if (dir == "+")
                        {
                           DevRotoData++;
                        }
                        else
                        {
                           if ((DevRotoData - 1) >= 10000)
                           {
                              DevRotoData--;
                           }
                        }

                        DeveloperRotoDataTb.Text = Strings.ConvertVersionIntToString(DevRotoData);
                        InternalRotoDataTb.Text = Strings.ConvertVersionIntToString(DevRotoData);
                        break;

                     // Changes only the developer AX box. Apply saves only the distributor AX box,
                     // as AXDataVersion.
                     case "DevAXData":
                        int DevAXData = Strings.ConvertVersionToInt(DeveloperAXDataTb.Text);
                        if (dir == "+")
                        {
                           DevAXData++;
                        }
                        else
                        {
                           if ((DevAXData - 1) >= 10000)
                           {
                              DevAXData--;
                           }
                        }

                        DeveloperAXDataTb.Text = Strings.ConvertVersionIntToString(DevAXData);
                        break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Builds a filename from the column's trimmed base, version and alpha boxes, chosen by the
      /// button's Tag. An unknown tag changes nothing.
      /// </summary>
      private void GenerateFilename_Click(object sender, RoutedEventArgs e)
      {
         if (sender is Button)
         {
            Button b = sender as Button;
            if (b != null)
            {
               if (b.Tag != null && b.Tag is string)
               {
                  switch (b.Tag.ToString())
                  {
                     case "Distributor":
                        // Only the distributor name gets "_Full" before the extension. With base
                        // "PD_Update", version "3.2" and alpha "b", the result is
                        // "PD_Update3.2b_Full.exe".
                        DistributorFilenameTb.Text = $"{AppBaseFilenameTb.Text.Trim()}{DistributorVerTb.Text.Trim()}{DistributorAlphaTb.Text.Trim()}_Full.exe";
                        break;

                     case "Internal":
                        // Same pattern without "_Full": "PD_Update" + "3.2" + "b" gives
                        // "PD_Update3.2b.exe".
                        InternalFilenameTb.Text = $"{AppBaseFilenameTb.Text.Trim()}{InternalVerTb.Text.Trim()}{InternalAlphaTb.Text.Trim()}.exe";
                        break;

                     case "Developer":
                        DeveloperFilenameTb.Text = $"{AppBaseFilenameTb.Text.Trim()}{DeveloperVerTb.Text.Trim()}{DeveloperAlphaTb.Text.Trim()}.exe";
                        break;

                     case "Launcher":
                        // The launcher name uses the launcher prefix and version only. Launcher
                        // prefix "PlayDesignerLauncher_" with version "4" gives
                        // "PlayDesignerLauncher_4.exe".
                        LauncherFilenameTb.Text = $"{AppLauncherFilenameTb.Text.Trim()}{LauncherVerTb.Text.Trim()}.exe";
                        break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Toggles a button between "On" and "Off" and turns both multiplier boxes on or off with it.
      /// Apply takes Points from PointsSwitch, not from this button's text.
      /// </summary>
      private void PointsBtn_Click(object sender, RoutedEventArgs e)
      {
         if (sender is Button)
         {
            Button b = sender as Button;
            if (b != null)
            {
               // The toggle is decided by the exact content text. Content other than "Off" or "On"
               // is left as it is.
               if (b.Content.ToString() == "Off")
               {
                  b.Background = System.Windows.Media.Brushes.LightGreen;
                  b.Content = "On";
                  FSTb.IsEnabled = true;
                  SFTb.IsEnabled = true;
               }
               else if (b.Content.ToString() == "On")
               {
                  b.Background = System.Windows.Media.Brushes.Salmon;
                  b.Content = "Off";
                  FSTb.IsEnabled = false;
                  SFTb.IsEnabled = false;
               }
            }
         }
      }

      /// <summary>
      /// Reads two values from row ID "1" of tableName. The column names come from decrypting two
      /// constants with GALMELIN_Operations.Salt. The results are shown in the CS check box and
      /// BKTb.
      /// </summary>
      private void ProcessCryptoSBK()
      {
         string cs = Security.Decrypt("e3MuoKTJHb5a9JAL8O2rdQ==", Utilities.GALMELIN_Operations.Salt);
         string bk = Security.Decrypt("Ii2BCiwJ/negEZmYw4wSFQ==", Utilities.GALMELIN_Operations.Salt);

         // Both reads filter on the ID column equal to "1", so only that one row is ever
         // consulted.
         string csf = GALMELIN_Quavivan.GetTableFieldValue(tableName, cs, "ID", "1");
         string bkf = GALMELIN_Quavivan.GetTableFieldValue(tableName, bk, "ID", "1");

         // The stored byte-key value is kept in encrypted form. It is decrypted with the same salt
         // before being shown, and UpdateCryptoSBK encrypts it again before writing.
         string bkd = Security.Decrypt(bkf, Utilities.GALMELIN_Operations.Salt);

         // The stored status is compared with one fixed encoded constant. Any other value,
         // including an empty one, leaves CS unchecked.
         bool stat = (csf == "KM+mqBtkmkmt6dXFVbIQOA==") ? true : false;

         CS.IsChecked = (stat) ? true : false;
         BKTb.Text = bkd;
      }

      /// <summary>
      /// Writes the CS state and the BKTb text back to row ID "1" of tableName. It is called only
      /// at the end of Apply, so the developer-user check there also protects it.
      /// </summary>
      private void UpdateCryptoSBK()
      {
         // A null IsChecked counts as false through GetValueOrDefault, which selects the first
         // constant.
         bool stat = (CS.IsChecked.GetValueOrDefault()) ? true : false;
         string val = "B7ANL29FVqff7VHBTw8bqA==";
         // The checked state stores the same constant that ProcessCryptoSBK compares against, so a
         // save followed by a reload shows CS checked again.
         if (stat)
            val = "KM+mqBtkmkmt6dXFVbIQOA==";

         // The text is trimmed before encryption, so leading or trailing spaces typed into BKTb
         // are not stored.
         string bk = Security.Encrypt(BKTb.Text.Trim(), Utilities.GALMELIN_Operations.Salt);

         // These writes name their columns by literal strings, while ProcessCryptoSBK reads from
         // columns named by decrypted constants.
         GALMELIN_Quavivan.UpdateTableField(tableName,"CryptoStatus", val, "ID" ,"1");
         GALMELIN_Quavivan.UpdateTableField(tableName,"ByteKey", bk, "ID", "1");
      }

      /// <summary>
      /// Saves and closes. For users other than the developer user, Apply returns at once, so this
      /// only closes the window.
      /// </summary>
      private void SubmitBtn_Click(object sender, RoutedEventArgs e)
      {
         Apply();
         // If Apply throws, for example on a non-numeric multiplier, Close is not reached and the
         // window stays open.
         Close();

      }

      /// <summary>
      /// Mirrors the distributor AX box into the other two columns on every change, including typed
      /// edits and plus/minus steps.
      /// </summary>
      private void DistributorAXDataTb_TextChanged(object sender, TextChangedEventArgs e)
      {
         // The null checks cover the case where the handler runs while InitializeComponent is
         // still assigning named elements, when the target boxes may not exist yet.
         if (InternalAXDataTb != null)
            InternalAXDataTb.Text = DistributorAXDataTb.Text;

         if (DeveloperAXDataTb != null)
            DeveloperAXDataTb.Text = DistributorAXDataTb.Text;
      }

      /// <summary>
      /// Mirrors distributor revision notes into the internal and developer boxes on every change,
      /// with the same null guards as the AX handler.
      /// </summary>
      private void DistributorRevisionNotesTb_TextChanged(object sender, TextChangedEventArgs e)
      {
         if (InternalRevisionNotesTb != null)
            InternalRevisionNotesTb.Text = DistributorRevisionNotesTb.Text;

         if (DeveloperRevisionNotesTb != null)
            DeveloperRevisionNotesTb.Text = DistributorRevisionNotesTb.Text;
      }

      /// <summary>
      /// Shows in MessageTb the value from the last loaded record for the box or button under the
      /// mouse, so it can be compared with the edited text. MouseLeave clears it again.
      /// </summary>
      private void UpdateMessageTb_MouseEnter(object sender, MouseEventArgs e)
      {
         if (sender is TextBox)
         {
            TextBox b = sender as TextBox;
            if (b != null)
            {
               // Matching is by the control's Name. A text box with a name not listed here leaves
               // MessageTb as it is, which is usually empty after the previous MouseLeave.
               switch (b.Name)
               {
                  case "DistributorVerTb":
                     MessageTb.Text = PlayDesignerApplicationData.Rep_Application_Version;
                     break;

                  case "DistributorAlphaTb":
                     MessageTb.Text = PlayDesignerApplicationData.Application_Alpha;
                     break;

                  case "DistributorTimestampTb":
                     MessageTb.Text = PlayDesignerApplicationData.Application_Updated;
                     break;

                  case "DistributorFilenameTb":
                     MessageTb.Text = PlayDesignerApplicationData.Rep_Application_Filename;
                     break;

                  case "DistributorForceUpdateFilenameTb":
                     MessageTb.Text = PlayDesignerApplicationData.RemoteForceUpdate;
                     break;

                  case "DistributorFileSizeTb":
                     MessageTb.Text = PlayDesignerApplicationData.Rep_Application_FileSize;
                     break;

                  case "DistributorComponentDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.ComponentDataVersion;
                     break;

                  case "DistributorFillerDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.FillerDataVersion;
                     break;

                  case "DistributorColorDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.ColorDataVersion;
                     break;

                  case "DistributorMateTypeRulesTb":
                     MessageTb.Text = PlayDesignerApplicationData.MateTypeRulesVersion;
                     break;

                  case "DistributorReplacementLogTb":
                     MessageTb.Text = PlayDesignerApplicationData.ReplacementLogVersion;
                     break;

                  case "DistributorRevisionNotesTb":
                     MessageTb.Text = PlayDesignerApplicationData.RevisionNotesVersion;
                     break;

                  case "DistributorAXDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.AXDataVersion;
                     break;

                  case "InternalVerTb":
                     MessageTb.Text = PlayDesignerApplicationData.Internal_Application_Version;
                     break;

                  case "InternalAlphaTb":
                     MessageTb.Text = PlayDesignerApplicationData.Internal_Alpha;
                     break;

                  case "InternalTimestampTb":
                     MessageTb.Text = PlayDesignerApplicationData.Internal_Application_Date;
                     break;

                  case "InternalFilenameTb":
                     MessageTb.Text = PlayDesignerApplicationData.Internal_Application_Filename;
                     break;

                  case "InternalFileSizeTb":
                     MessageTb.Text = PlayDesignerApplicationData.Internal_Application_FileSize;
                     break;

                  case "InternalComponentDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.ComponentDataInternalVersion;
                     break;

                  case "InternalFillerDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.FillerDataInternalVersion;
                     break;

                  case "InternalColorDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.ColorDataInternalVersion;
                     break;

                  case "InternalMateTypeRulesTb":
                     MessageTb.Text = PlayDesignerApplicationData.MateTypeRulesInternalVersion;
                     break;

                  case "InternalReplacementLogTb":
                     MessageTb.Text = PlayDesignerApplicationData.ReplacementLogInternalVersion;
                     break;

                  case "InternalRevisionNotesTb":
                     MessageTb.Text = PlayDesignerApplicationData.RevisionNotesVersion;
                     break;

                  case "InternalCustomDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.CustomDataInternalVersion;
                     break;

                  case "InternalRotoDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.RotoDataInternalVersion;
                     break;

                  case "InternalAXDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.AXDataInternalVersion;
                     break;

                  case "DeveloperVerTb":
                     MessageTb.Text = PlayDesignerApplicationData.IT_Application_Version;
                     break;

                  case "DeveloperAlphaTb":
                     MessageTb.Text = PlayDesignerApplicationData.IT_Alpha;
                     break;

                  case "DeveloperTimestampTb":
                     MessageTb.Text = PlayDesignerApplicationData.IT_Application_Date;
                     break;

                  case "DeveloperFilenameTb":
                     MessageTb.Text = PlayDesignerApplicationData.IT_Application_Filename;
                     break;

                  case "DeveloperForceUpdateFilenameTb":
                     MessageTb.Text = PlayDesignerApplicationData.DevForceUpdate;
                     break;

                  case "DeveloperFileSizeTb":
                     MessageTb.Text = PlayDesignerApplicationData.IT_Application_FileSize;
                     break;

                  case "DeveloperComponentDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.ComponentDataITVersion;
                     break;

                  case "DeveloperFillerDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.FillerDataITVersion;
                     break;

                  case "DeveloperColorDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.ColorDataITVersion;
                     break;

                  case "DeveloperMateTypeRulesTb":
                     MessageTb.Text = PlayDesignerApplicationData.MateTypeRulesITVersion;
                     break;

                  case "DeveloperReplacementLogTb":
                     MessageTb.Text = PlayDesignerApplicationData.ReplacementLogITVersion;
                     break;

                  case "DeveloperRevisionNotesTb":
                     MessageTb.Text = PlayDesignerApplicationData.RevisionNotesVersion;
                     break;

                  case "DeveloperCustomDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.CustomDataITVersion;
                     break;

                  case "DeveloperRotoDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.RotoDataITVersion;
                     break;

                  case "DeveloperAXDataTb":
                     MessageTb.Text = PlayDesignerApplicationData.AXDataITVersion;
                     break;

                  case "FSTb":
                     MessageTb.Text = PlayDesignerApplicationData.Freestanding_Multiplier.ToString();
                     break;

                  case "SFTb":
                     MessageTb.Text = PlayDesignerApplicationData.SiteFurnishings_Multiplier.ToString();
                     break;

                  case "LauncherVerTb":
                     MessageTb.Text = PlayDesignerApplicationData.Launcher_Version;
                     break;

                  case "LauncherDateTb":
                     MessageTb.Text = PlayDesignerApplicationData.Launcher_Date;
                     break;

                  case "LauncherFilenameTb":
                     MessageTb.Text = PlayDesignerApplicationData.Launcher_Filename;
                     break;

                  case "LauncherFileSizeTb":
                     MessageTb.Text = PlayDesignerApplicationData.Launcher_FileSize;
                     break;

                  case "XMLPathInternal":
                     MessageTb.Text = PlayDesignerApplicationData.Internal_XML_Path;
                     break;

                  case "XMLPatDeveloper":
                     MessageTb.Text = PlayDesignerApplicationData.IT_XML_Path;
                     break;

                  case "UpdatePathInternal":
                     MessageTb.Text = PlayDesignerApplicationData.Update_Path_Internal;
                     break;

                  case "UpdatePathDeveloper":
                     MessageTb.Text = PlayDesignerApplicationData.Update_Path_IT;
                     break;
               }
            }
         }
         else if (sender is Button)
         {
            // Among buttons, only the one named "PointsBtn" shows anything: the stored Points
            // text, as loaded.
            Button m = sender as Button;
            if (m != null)
            {
               if (m.Name == "PointsBtn")
               {
                  MessageTb.Text = PlayDesignerApplicationData.Points;
               }
            }
         }


      }

      /// <summary>
      /// Clears the hover text so that a stale stored value does not stay visible.
      /// </summary>
      private void UpdateMessageTb_MouseLeave(object sender, MouseEventArgs e)
      {
         MessageTb.Text = string.Empty;
      }

      /// <summary>
      /// Asks for confirmation before discarding edits. Declining changes nothing.
      /// </summary>
      private void ResetBtn_Click(object sender, RoutedEventArgs e)
      {
         string message = $"Are you sure you want to reset all fields to the current database values?";
         MessageBoxResult response = MessageBox.Show(message, "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question);
         if (response == MessageBoxResult.Yes)
         {
            // Re-reads the database and overwrites every box, the saved prefixes and the CS and
            // BKTb values.
            PopulateFields();
         }
      }

      /// <summary>
      /// Saves the edited values. The order is the main record first, then the two force-update
      /// fields, then the CS and BKTb values. A failure partway leaves the earlier writes done.
      /// </summary>
      private void Apply()
      {
         // Refuses to save for anyone other than the developer user, whatever state the controls
         // are in.
         if (_MainWindow.UserInformation.User_Name != PDU.Instance.DevUser)
            return;
         VersionType PLApp = new VersionType()
         {
            Rep_Application_Version = DistributorVerTb.Text,
            Application_Alpha = DistributorAlphaTb.Text,
            Application_Updated = DistributorTimestampTb.Text,
            Rep_Application_Date = DistributorTimestampTb.Text,
            Rep_Application_Filename = DistributorFilenameTb.Text,
            Rep_Application_FileSize = DistributorFileSizeTb.Text,

            ComponentDataVersion = DistributorComponentDataTb.Text,
            FreightDataVersion = DistributorFreightDataTb.Text,
            FillerDataVersion = DistributorFillerDataTb.Text,
            ColorDataVersion = DistributorColorDataTb.Text,
            MateTypeRulesVersion = DistributorMateTypeRulesTb.Text,
            ReplacementLogVersion = DistributorReplacementLogTb.Text,
            RevisionNotesVersion = DistributorRevisionNotesTb.Text,
            AXDataVersion = DistributorAXDataTb.Text,

            Internal_Application_Version = InternalVerTb.Text,
            Internal_Alpha = InternalAlphaTb.Text,
            Internal_Application_Date = InternalTimestampTb.Text,
            Internal_Application_Filename = InternalFilenameTb.Text,
            Internal_Application_FileSize = InternalFileSizeTb.Text,

            ComponentDataInternalVersion = InternalComponentDataTb.Text,
            FreightDataInternalVersion = InternalFreightDataTb.Text,
            FillerDataInternalVersion = InternalFillerDataTb.Text,
            ColorDataInternalVersion = InternalColorDataTb.Text,
            MateTypeRulesInternalVersion = InternalMateTypeRulesTb.Text,
            ReplacementLogInternalVersion = InternalReplacementLogTb.Text,
            CustomDataInternalVersion = InternalCustomDataTb.Text,
            RotoDataInternalVersion = InternalRotoDataTb.Text,
            
            IT_Application_Version = DeveloperVerTb.Text,
            IT_Alpha = DeveloperAlphaTb.Text,
            IT_Application_Date = DeveloperTimestampTb.Text,
            IT_Application_Filename = DeveloperFilenameTb.Text,
            IT_Application_FileSize = DeveloperFileSizeTb.Text,

            ComponentDataITVersion = DeveloperComponentDataTb.Text,
            FreightDataITVersion = DeveloperFreightDataTb.Text,
            FillerDataITVersion = DeveloperFillerDataTb.Text,
            ColorDataITVersion = DeveloperColorDataTb.Text,
            MateTypeRulesITVersion = DeveloperMateTypeRulesTb.Text,
            ReplacementLogITVersion = DeveloperReplacementLogTb.Text,
            CustomDataITVersion = DeveloperCustomDataTb.Text,
            RotoDataITVersion = DeveloperRotoDataTb.Text,

            Internal_XML_Path = XMLPathInternal.Text,
            IT_XML_Path = XMLPatDeveloper.Text,

            Update_Path_Internal = UpdatePathInternal.Text,
            Update_Path_IT = UpdatePathDeveloper.Text,

            Launcher_Version = LauncherVerTb.Text,
            Launcher_Date = LauncherDateTb.Text,
            Launcher_Filename = LauncherFilenameTb.Text,
            Launcher_FileSize = LauncherFileSizeTb.Text,

            Points = (PointsSwitch.IsChecked == true ? "On" : "Off"),
            Freestanding_Multiplier = Convert.ToDouble(FSTb.Text.Trim()),
            SiteFurnishings_Multiplier = Convert.ToDouble(SFTb.Text.Trim()),

            RemoteForceUpdate = DistributorForceUpdateFilenameTb.Text.Trim(),
            DevForceUpdate = DeveloperForceUpdateFilenameTb.Text.Trim(),
         };

         // Writes the assembled record into the table named by
         // PDU.Instance.PlayDesignerApplicationTableName.
         GALMELIN_Quavivan.UpdatePlayDesignerAppData(PLApp, PDU.Instance.PlayDesignerApplicationTableName);
         // Writes the distributor force-update name to Previous_Filename, and on the next line the
         // developer name to Application_Filename, in the row whose User column is "ForceUpdate".
         GALMELIN_Quavivan.UpdateTableField(PDU.Instance.PlayDesignerApplicationTableName, "Previous_Filename", DistributorForceUpdateFilenameTb.Text.Trim(), "User", "ForceUpdate");
         GALMELIN_Quavivan.UpdateTableField(PDU.Instance.PlayDesignerApplicationTableName, "Application_Filename", DeveloperForceUpdateFilenameTb.Text.Trim(), "User", "ForceUpdate");

         // Runs last, after the main table writes, and uses tableName from the constructor.
         UpdateCryptoSBK();
      }

      /// <summary>
      /// Saves without closing the window.
      /// </summary>
      private void ApplyBtn_Click(object sender, RoutedEventArgs e)
      {
         Apply();

         // Reloads from the database afterwards, so the boxes and the hover values show what was
         // actually stored, not what was typed. For users other than the developer user, this is
         // only a refresh.
         PopulateFields();
      }
   }
}
