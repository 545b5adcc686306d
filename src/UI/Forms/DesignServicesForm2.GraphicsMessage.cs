/*
 * Handles two buttons on the design services window: one shows a fixed DigiDeck description in a
 * scrolling message box, and the other edits the graphics message options. The edit path reloads
 * the options into the main window and fills a prompt with both message lines and a Y/N flag. On a
 * valid confirmation it writes all three values to the options table row with ID 1. It then copies
 * the new values into the form's message controls and panel visibility.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;

using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;


namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        private void DigiDeckHelpBtn_Click(object sender, RoutedEventArgs e)
        {
            string msg = string.Format("DigiDeck: A customizable digital presentation or\n'Micro - website' that contains the rendered material\nfor a project. Can be used in conjunction with printed\nposter materials or as a standalone presentation.");

            ScrollerMsgBox win = new ScrollerMsgBox("DigiDeck", msg, "Arial", Brushes.White, 480, 200);
            win.ShowDialog();
        }

        private void UpdateGraphicsMsgCmd_Click(object sender, RoutedEventArgs e)
        {
            // Widths for the three prompt fields; the third only needs room for one character.
            double fieldWidth1 = 330;
            double fieldWidth2 = 430;
            double fieldWidth3 = 25;

            // Get the latest options
            this._MainWindow.PM_Options = GALMELIN_Operations.GetPurchaseManagerOptions(PDU.Instance.PM_OptionsTableName);

            // Values come from the options just reloaded, so the prompt shows what is stored now,
            // with the boolean flag shown as "Y" or "N".
            List<FieldType> fields = new List<FieldType>()
            {
                new FieldType() { Name = "GraphicsMsgLine1Txt", Description = "Graphics Message Line 1", FieldWidth = fieldWidth1, ReadOnly = false, Value = this._MainWindow.PM_Options.GraphicsMsgLine1, Password = false},
                new FieldType() { Name = "GraphicsMsgLine2Txt", Description = "Graphics Message Line 2", FieldWidth = fieldWidth2, ReadOnly = false, Value = this._MainWindow.PM_Options.GraphicsMsgLine2, Password = false},
                new FieldType() { Name = "ShowGraphicsMsgTxt", Description = "Show Graphics Message (Y/N)", FieldWidth = fieldWidth3, ReadOnly = false, Value = this._MainWindow.PM_Options.ShowGraphicsMsg ? "Y" : "N", Password = false}
                
            };

            UserPromptWindow uw = new UserPromptWindow("Graphics Message Options", fields, false, true);
            uw.ShowDialog();

            // Any case of Y or N is accepted; any other entry, such as "yes", drops all three
            // edits without writing anything.
            if (!uw.Cancel && (uw.Fields["ShowGraphicsMsgTxt"].Value.ToUpper() == "Y" || uw.Fields["ShowGraphicsMsgTxt"].Value.ToUpper() == "N"))
            {
                string tableName = PDU.Instance.PM_OptionsTableName;
                string Line1 = uw.Fields["GraphicsMsgLine1Txt"].Value;
                string Line2 = uw.Fields["GraphicsMsgLine2Txt"].Value;
                // Stored as "1" or "0", so "y" becomes "Y" and then "1".
                string VisibleFlag = uw.Fields["ShowGraphicsMsgTxt"].Value.ToUpper() == "Y" ? "1" : "0";

                // Each call targets the row whose ID is "1", so the options are kept in that
                // single row.
                GALMELIN_Operations.UpdateTableField(tableName, "GraphicsMsgLine1", Line1, "ID", "1");
                GALMELIN_Operations.UpdateTableField(tableName, "GraphicsMsgLine2", Line2, "ID", "1");
                GALMELIN_Operations.UpdateTableField(tableName, "ShowGraphicsMsg", VisibleFlag, "ID", "1");

                this.GraphicsMsgLine1.Text = Line1;
                this.GraphicsMsgLine2.Text = Line2;

                // Collapsed removes the panel from the layout instead of leaving empty space.
                if (VisibleFlag == "1")
                {
                    this.GraphicsMessageStack.Visibility = Visibility.Visible;
                }
                else
                {
                    this.GraphicsMessageStack.Visibility = Visibility.Collapsed;
                }

            }
        }



    }
}
