/*
 * Shows the details of a purchase when a dashboard button is clicked, with the PurchasesExt taken
 * from the clicked button's Tag. InformationBtn_Click is the main path. It builds a vertical
 * StackPanel of label/value rows with CreateTB. When the purchase's flags call for it, it also
 * fetches awaiting, backorder, detail and parts lists through GALMELIN_Operations, then shows the
 * panel in a modal ScrollerMsgBox. ReviewBtn_Click asks for confirmation, sets the window's
 * ResetForm flag and opens the purchase in a modal PurchaseManagerWindow. The backorder section
 * writes fetched lists back onto the purchase object, so viewing a purchase changes the instance
 * held by the button.
 */
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using StringHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace PurchaseManager.UI
{
  public partial class PurchasesDashboard : Window
  {
    private void BackorderConfirmBtn_Click(object sender, RoutedEventArgs e)
    {
    }
    /// <summary>
    /// Builds one cell of an information row: a borderless, transparent, read-only TextBox of fixed
    /// width with wrapping text. MinHeight 22 lets a long value grow the row downward instead of
    /// being cut off. When header is true the text is bold and IsHitTestVisible is false, so label
    /// cells ignore the mouse. Value cells stay hit-testable, so their text can be selected and
    /// copied. IsTabStop false keeps every cell out of the keyboard focus order.
    /// </summary>
    private TextBox CreateTB(string text, bool header, double width, Thickness margin, Brush fgc)
    {
      return new TextBox()
      {
        Text = text,
        Width = width,
        MinHeight = 22,
        FontWeight = header ? FontWeights.Bold : FontWeights.Normal,
        Margin = new Thickness(0, 0, 0, 0),
        Padding = new Thickness(3, 0, 0, 0),
        Foreground = fgc,
        Background = Brushes.Transparent,
        HorizontalContentAlignment = HorizontalAlignment.Left,
        VerticalContentAlignment = VerticalAlignment.Center,
        BorderThickness = new Thickness(0),
        IsTabStop = false,
        IsHitTestVisible = header ? false : true,
        TextWrapping = TextWrapping.Wrap,
        IsReadOnly = true
      };
    }

    /// <summary>
    /// Handles a review button whose Tag carries the PurchasesExt to open. Any other sender or Tag
    /// type is ignored without a message.
    /// </summary>
    private void ReviewBtn_Click(object sender, RoutedEventArgs e)
    {
      Button button = sender as Button;
      if (button != null)
      {
        if (button.Tag != null && button.Tag is PurchasesExt)
        {
          // String.Format has no placeholders here, so msg is just the concatenated text.
          string msg = String.Format("Previewing a Project will clear the current Purchase, " +
              "all data in the current purchase form will be lost. Proceed?");

          MessageBoxResult result = MessageBox.Show(msg, "Clear Purchase and Preview Project", MessageBoxButton.YesNo, MessageBoxImage.Question);

          // Only a Yes answer proceeds; No leaves the current form and ResetForm untouched.
          if (result == MessageBoxResult.Yes)
          {
            // ResetForm is set before the dialog opens and is not cleared again in this handler.
            this.ResetForm = true;
            PurchasesExt purchase = button.Tag as PurchasesExt;
            PurchaseManagerWindow window = new PurchaseManagerWindow(_MainWindow, purchase, false);
            // ShowDialog blocks this handler until the PurchaseManagerWindow closes.
            window.ShowDialog();
          }
        }
      }
    }

    /// <summary>
    /// Handles an information button whose Tag is a List&lt;object&gt;, where the first element
    /// must be the PurchasesExt to describe. Any other Tag does nothing, and so does a first
    /// element of another type. The list must hold at least one element, because paramList[0] is
    /// read without a count check; later elements are not read here.
    /// </summary>
    private void InformationBtn_Click(object sender, RoutedEventArgs e)
    {
      if (sender is Button && (sender as Button).Tag != null && (sender as Button).Tag is List<object>)
      {
        List<object> paramList = (sender as Button).Tag as List<object>;
        // Shared layout values: every row uses a zero margin, labels are 120 wide and values 250,
        // and notes and list boxes are widened to 350 by adding 100.
        Thickness textBoxThickness = new Thickness(0, 0, 0, 0);
        double headerBoxWidth = 120;
        double bodyBoxWidth = 250;

        PurchasesExt purchase = null;
        if (paramList[0] is PurchasesExt)
          purchase = paramList[0] as PurchasesExt;

        if (purchase != null)
        {
          // Rows are appended top to bottom in the order of the blocks below, so moving a block
          // moves its row in the popup.
          StackPanel body = new StackPanel() { Orientation = Orientation.Vertical };

          // Project Name
          StackPanel SP1 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          // Each row is a horizontal StackPanel holding a label cell and a value cell, all in
          // black except the Customer Notes row.
          Brush defaultFG = Brushes.Black;
          SP1.Children.Add(CreateTB("Project Name", true, headerBoxWidth, new Thickness(0, 10, 0, 0), defaultFG));
          SP1.Children.Add(CreateTB(purchase.ProjectName, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP1);

          // Purchase ID
          StackPanel SP2 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP2.Children.Add(CreateTB("Purchase ID", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP2.Children.Add(CreateTB(purchase.PurchaseID, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP2);

          // SO Number
          StackPanel SP3 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP3.Children.Add(CreateTB("SO#", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP3.Children.Add(CreateTB(purchase.SONumber, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP3);

          // Project PO Num
          StackPanel SP4 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP4.Children.Add(CreateTB("PO#", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP4.Children.Add(CreateTB(purchase.ProjectPONum, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP4);

          // Project Number
          StackPanel SP5 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP5.Children.Add(CreateTB("Project Number", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP5.Children.Add(CreateTB(purchase.ProjectNumber, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP5);

          // Submitted By
          StackPanel SP6 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP6.Children.Add(CreateTB("Submitted By", true, headerBoxWidth, textBoxThickness, defaultFG));
          // The two names are joined with one space, so empty first and last names give a single
          // space rather than '---'.
          string salesRep = $"{purchase.SalesResponsibleFirstName} {purchase.SalesResponsibleLastName}";
          SP6.Children.Add(CreateTB(salesRep, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP6);

          // KCDFilename
          StackPanel SP7 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP7.Children.Add(CreateTB("KCD Filename", true, headerBoxWidth, textBoxThickness, defaultFG));
          // An empty filename shows '---'. Only string.Empty is tested, so whitespace-only text is
          // shown as it is.
          SP7.Children.Add(CreateTB(purchase.KCDFilename != string.Empty ? purchase.KCDFilename : "---",
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP7);

          // Revisions
          StackPanel SP8 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP8.Children.Add(CreateTB("Revisions", true, headerBoxWidth, textBoxThickness, defaultFG));
          // Shows how many entries the revisions list holds, not their contents.
          SP8.Children.Add(CreateTB(purchase.RevisionsList.Count().ToString(), false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP8);

          // Custom
          StackPanel SP9 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP9.Children.Add(CreateTB("Custom", true, headerBoxWidth, textBoxThickness, defaultFG));
          // Compares with true, so any value other than true shows No. The 3rd Party and PromoCode
          // rows follow the same pattern.
          SP9.Children.Add(CreateTB(purchase.HasCustom == true ? "Yes" : "No",
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP9);

          // Third Party
          StackPanel SP10 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP10.Children.Add(CreateTB("3rd Party", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP10.Children.Add(CreateTB(purchase.HasThirdParty == true ? "Yes" : "No", false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP10);

          // Promo Code
          StackPanel SP11 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP11.Children.Add(CreateTB("PromoCode", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP11.Children.Add(CreateTB(purchase.HasPromoCodes == true ? "Yes" : "No",
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP11);

          // Promotion
          StackPanel SP12 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP12.Children.Add(CreateTB("Promotion", true, headerBoxWidth, textBoxThickness, defaultFG));
          // Shown as stored, with no '---' substitution when empty.
          SP12.Children.Add(CreateTB(purchase.PromoBoxSelection, false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP12);

          // Est. Ship Date
          StackPanel SP13 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP13.Children.Add(CreateTB("Est. Ship Date", true, headerBoxWidth, textBoxThickness, defaultFG));
          // The date rows share one rule: an empty value, or one containing the text 1900
          // anywhere, shows '---'. Otherwise only the text before the first space is kept, so 'A B
          // C' becomes 'A', and a value without a space is kept whole. Hold To Date, Adj. Ship
          // Date and Ship Date below apply the same rule.
          string projectEstShip = !purchase.ProjectEstShipDate.Contains("1900") && purchase.ProjectEstShipDate != string.Empty ?
            purchase.ProjectEstShipDate.Split(' ')[0].Trim() : "---";
          SP13.Children.Add(CreateTB(projectEstShip,
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP13);

          // Hold To Date
          StackPanel SP14 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP14.Children.Add(CreateTB("Hold To Date", true, headerBoxWidth, textBoxThickness, defaultFG));
          string holdToDate = !purchase.HoldToDate.Contains("1900") && purchase.HoldToDate != string.Empty ?
            purchase.HoldToDate.Split(' ')[0].Trim() : "---";
          SP14.Children.Add(CreateTB(holdToDate,
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP14);

          // Adj. Ship Date
          StackPanel SP15 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP15.Children.Add(CreateTB("Adj. Ship Date", true, headerBoxWidth, textBoxThickness, defaultFG));
          string userShipDate = !purchase.AdjShipDate.Contains("1900") && purchase.AdjShipDate != string.Empty ?
            purchase.AdjShipDate.Split(' ')[0].Trim() : "---";
          SP15.Children.Add(CreateTB(userShipDate,
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP15);

          // Ship Date
          StackPanel SP16 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP16.Children.Add(CreateTB("Ship Date", true, headerBoxWidth, textBoxThickness, defaultFG));
          string shipTime = !purchase.ShipDateTime.Contains("1900") && purchase.ShipDateTime != string.Empty ?
            purchase.ShipDateTime.Split(' ')[0].Trim() : "---";
          SP16.Children.Add(CreateTB(shipTime,
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP16);

          // Shipping Company
          StackPanel SP17 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP17.Children.Add(CreateTB("Shipping Company", true, headerBoxWidth, textBoxThickness, defaultFG));
          // An empty shipping company, and likewise an empty tracking number, falls back to '---'.
          SP17.Children.Add(CreateTB(purchase.ShippingCompany != string.Empty ? purchase.ShippingCompany : "---",
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP17);

          // Tracking Number
          StackPanel SP18 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP18.Children.Add(CreateTB("PRO / Tracking #", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP18.Children.Add(CreateTB(purchase.TrackingNumber != string.Empty ? purchase.TrackingNumber : "---",
            false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP18);

          // DesignTabs Total
          StackPanel SP19 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP19.Children.Add(CreateTB("DesignTabs Total", true, headerBoxWidth, textBoxThickness, defaultFG));
          // The four money rows are all formatted through Numbers.ConvertToCurrencyText and are
          // always shown, whatever the amount.
          SP19.Children.Add(CreateTB(Numbers.ConvertToCurrencyText(purchase.DesignTabsTotal), false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP19);

          // Parts Total
          StackPanel SP20 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP20.Children.Add(CreateTB("Parts Total", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP20.Children.Add(CreateTB(Numbers.ConvertToCurrencyText(purchase.PartsTotal), false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP20);

          // Freight Estimate
          StackPanel SP21 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP21.Children.Add(CreateTB("Freight Est.", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP21.Children.Add(CreateTB(Numbers.ConvertToCurrencyText(purchase.FreightEstimate), false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP21);

          // Freight Final
          StackPanel SP22 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP22.Children.Add(CreateTB("Freight Final", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP22.Children.Add(CreateTB(Numbers.ConvertToCurrencyText(purchase.FreightFinal), false, bodyBoxWidth, textBoxThickness, defaultFG));
          body.Children.Add(SP22);

          // Customer Notes
          StackPanel SP23 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          // Customer Notes is the only row drawn in blue, on both label and value. Both notes
          // value boxes are 100 wider than the other values and wrap their text.
          SP23.Children.Add(CreateTB("Customer Notes", true, headerBoxWidth, textBoxThickness, Brushes.Blue));
          SP23.Children.Add(CreateTB(purchase.CustomerNotes,
            false, bodyBoxWidth + 100, textBoxThickness, Brushes.Blue));
          body.Children.Add(SP23);

          // Project Notes
          StackPanel SP24 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
          SP24.Children.Add(CreateTB("Project Notes", true, headerBoxWidth, textBoxThickness, defaultFG));
          SP24.Children.Add(CreateTB(purchase.ProjectNotes, false, bodyBoxWidth + 100, textBoxThickness, defaultFG));
          body.Children.Add(SP24);

          // Awaiting Parts
          if (purchase.AwaitingParts)
          {
            StackPanel SP25 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
            string awaitingText = string.Empty;
            List<PurchasesDetailExt> awaitingDetails = new List<PurchasesDetailExt>();
            List<PurchasesPartsExt> awaitingCustomParts = new List<PurchasesPartsExt>();
            List<BasicCompData> backorderItems = new List<BasicCompData>();

            // Each fetch is repeated after Utilities.Utilities.ThreadDelay for as long as it
            // returns null, with no retry limit. This handler therefore does not reach the popup
            // until every call returns a list; an empty list ends the loop at once.
            awaitingDetails = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail.Awaiting", purchase.PurchaseID, true, true, false, false);
            while (awaitingDetails == null)
            {
              Utilities.Utilities.ThreadDelay();
              awaitingDetails = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail.Awaiting", purchase.PurchaseID, true, true, false, false);
            }
            // Awaiting custom parts come from GetPurchasesPartsExt, while the backorder section
            // below fills Parts through GetPurchasesParts.
            awaitingCustomParts = GALMELIN_Operations.GetPurchasesPartsExt("PurchasesParts.Awaiting", purchase.PurchaseID);
            while (awaitingCustomParts == null)
            {
              Utilities.Utilities.ThreadDelay();
              awaitingCustomParts = GALMELIN_Operations.GetPurchasesPartsExt("PurchasesParts.Awaiting", purchase.PurchaseID);
            }
            // An empty ReferencePurchaseID is replaced by the purchase's own ID before the
            // backorder fetch, which takes both IDs. The new value stays on the purchase object
            // after the popup closes.
            if (purchase.ReferencePurchaseID == string.Empty && purchase.AwaitingParts)
              purchase.ReferencePurchaseID = purchase.PurchaseID;

            backorderItems = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID, purchase.PurchaseID);
            while (backorderItems == null)
            {
              Utilities.Utilities.ThreadDelay();
              backorderItems = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID, purchase.PurchaseID);
            }

            // Builds the awaiting text in up to three sections, [DesignTabs], [Items] and [Parts],
            // each line reading (qty) [part number] text. For example, Qty 2, PartNumber X1 and
            // Header Panel give '(2) [X1] Panel'. A section with no rows is left out, so if all
            // three lists are empty the box shows no text.
            if (awaitingDetails.Count > 0)
            {
              awaitingText += $"[DesignTabs]" + '\n';
              foreach (PurchasesDetailExt dt in awaitingDetails)
                awaitingText += $"({dt.Qty}) [{dt.PartNumber}] {dt.Header}" + '\n';
            }
            // Backorder items for this purchase are listed under [Items], between the DesignTabs
            // and Parts sections.
            if (backorderItems.Count > 0)
            {
              awaitingText += $"[Items]" + '\n';
              foreach (BasicCompData b in backorderItems)
                awaitingText += $"({b.Qty}) [{b.PartNumber}] {b.Description}" + '\n';
            }
            if (awaitingCustomParts.Count > 0)
            {
              awaitingText += $"[Parts]" + '\n';
              foreach (PurchasesPartsExt p in awaitingCustomParts)
                awaitingText += $"({p.Qty}) [{p.PartNumber}] {p.Description}" + '\n';
            }

            // The label and the list box are both fixed at height 150 so they line up; the box
            // does not grow with its text. The label ignores the mouse, while the WhiteSmoke list
            // box stays hit-testable so its lines can be selected.
            TextBox awaitingTitle = new TextBox()
            {
              Text = "Awaiting:",
              Width = headerBoxWidth,
              Height = 150,
              FontWeight = FontWeights.Bold,
              Margin = new Thickness(0, 0, 0, 5),
              Padding = new Thickness(3, 3, 0, 0),
              Foreground = defaultFG,
              Background = Brushes.Transparent,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Top,
              BorderThickness = new Thickness(0),
              IsTabStop = false,
              IsHitTestVisible = false,
              IsReadOnly = true
            };
            SP25.Children.Add(awaitingTitle);

            TextBox awaitingInfo = new TextBox()
            {
              Text = awaitingText,
              Width = bodyBoxWidth + 100,
              Height = 150,
              FontWeight = FontWeights.Normal,
              Margin = new Thickness(0, 0, 0, 5),
              Padding = new Thickness(3, 3, 0, 0),
              Foreground = defaultFG,
              Background = Brushes.WhiteSmoke,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Top,
              BorderThickness = new Thickness(0),
              IsTabStop = false,
              IsHitTestVisible = true,
              TextWrapping = TextWrapping.Wrap,
              IsReadOnly = true
            };
            SP25.Children.Add(awaitingInfo);
            body.Children.Add(SP25);
          }

          // Backorder
          if (purchase.IsBackorder)
          {
            // For a backorder, Detail and Parts on the purchase are overwritten with freshly
            // fetched lists, using the same null-retry loop as above, and the object keeps them
            // after the popup closes. This Detail call passes true, false for its second and third
            // flags, where the awaiting call passed true, true.
            purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, false, false, false);
            while (purchase.Detail == null)
            {
              Utilities.Utilities.ThreadDelay();
              purchase.Detail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, false, false, false);
            }
            purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
            while (purchase.Parts == null)
            {
              Utilities.Utilities.ThreadDelay();
              purchase.Parts = GALMELIN_Operations.GetPurchasesParts("PurchasesParts", purchase.PurchaseID);
            }

            // ReferencePurchaseID is used as stored. An empty reference is replaced only if the
            // awaiting section already ran for this purchase.
            List<BasicCompData> bl = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID, purchase.PurchaseID);
            while (bl == null)
            {
              Utilities.Utilities.ThreadDelay();
              bl = GALMELIN_Operations.GetPurchasesBackorder("Purchases.Backorder", purchase.ReferencePurchaseID, purchase.PurchaseID);
            }
            // Groups backorder items by DictionaryKey: the first item with a key creates its list
            // and later items append to it. Keys A, B, A give two entries, with A holding the
            // first and third items and B the second. The result replaces BackorderItems on the
            // purchase.
            Dictionary<string, List<BasicCompData>> compList = new Dictionary<string, List<BasicCompData>>();
            foreach (BasicCompData dt in bl)
            {
              if (!compList.ContainsKey(dt.DictionaryKey))
              {
                compList.Add(dt.DictionaryKey, new List<BasicCompData>() { dt });
              }
              else
              {
                compList[dt.DictionaryKey].Add(dt);
              }
            }
            purchase.BackorderItems = compList;

            StackPanel SP25 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
            string backorderTxt = string.Empty;
            if (purchase.Detail.Count > 0)
            {
              backorderTxt += $"[DesignTabs]" + '\n';
              foreach (PurchasesDetailExt dt in purchase.Detail)
              {
                // A DesignTab line uses its Header, falling back to Description when the header is
                // empty.
                string desc = dt.Header;
                if (desc == string.Empty)
                {
                  desc = dt.Description;
                }
                backorderTxt += $"({dt.Qty}) [{dt.PartNumber}] {desc}" + '\n';
              }
            }
            // Custom parts are listed after the DesignTabs section and before the grouped
            // backorder items.
            if (purchase.Parts.Count > 0)
            {
              backorderTxt += $"[Parts]" + '\n';
              foreach (PurchasesPartsExt p in purchase.Parts)
                backorderTxt += $"({p.Qty}) [{p.PartNumber}] {p.Description}" + '\n';
            }
            // Backorder items are written group by group from the dictionary values, so items
            // sharing a key appear next to each other.
            if (purchase.BackorderItems.Count > 0)
            {
              backorderTxt += $"[Backorder Items]" + '\n';
              foreach (List<BasicCompData> l in purchase.BackorderItems.Values)
              {
                foreach (BasicCompData d in l)
                  backorderTxt += $"({d.Qty}) [{d.PartNumber}] {d.Description}" + '\n';
              }
            }

            // This label/list pair matches the awaiting section, but is 200 high and has no bottom
            // margin.
            TextBox backorderTitle = new TextBox()
            {
              Text = "Backorder Items",
              Width = headerBoxWidth,
              Height = 200,
              FontWeight = FontWeights.Bold,
              Margin = new Thickness(0, 0, 0, 0),
              Padding = new Thickness(3, 3, 0, 0),
              Foreground = defaultFG,
              Background = Brushes.Transparent,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Top,
              BorderThickness = new Thickness(0),
              IsTabStop = false,
              IsHitTestVisible = false,
              IsReadOnly = true
            };
            SP25.Children.Add(backorderTitle);

            TextBox backorderDetails = new TextBox()
            {
              Text = backorderTxt,
              Width = bodyBoxWidth + 100,
              Height = 200,
              FontWeight = FontWeights.Normal,
              Margin = new Thickness(0, 0, 0, 0),
              Padding = new Thickness(3, 3, 0, 0),
              Foreground = defaultFG,
              Background = Brushes.WhiteSmoke,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Top,
              BorderThickness = new Thickness(0),
              IsTabStop = false,
              IsHitTestVisible = true,
              TextWrapping = TextWrapping.Wrap,
              IsReadOnly = true
            };
            SP25.Children.Add(backorderDetails);

            body.Children.Add(SP25);
          }

          // The count row and the file list row test the same condition, so either both appear or
          // neither does.
          if (purchase.FileAttachments.Count() > 0)
          {
            StackPanel SP26 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
            SP26.Children.Add(CreateTB("File Count", true, headerBoxWidth, textBoxThickness, defaultFG));
            SP26.Children.Add(CreateTB(purchase.FileAttachments.Count().ToString(), false, bodyBoxWidth, textBoxThickness, defaultFG));
            body.Children.Add(SP26);
          }

          if (purchase.FileAttachments.Count > 0)
          {
            StackPanel SP27 = new StackPanel() { Orientation = Orientation.Horizontal, Margin = textBoxThickness };
            string filetxt = "---";
            filetxt = string.Empty;
            // Only each attachment's Filename is listed, one per line; the dictionary keys are not
            // shown.
            foreach (KeyValuePair<string, FileAttachmentInfoExt> kvp in purchase.FileAttachments)
              filetxt += $"{kvp.Value.Filename}" + '\n';

            // The attachment label and list are both fixed at height 100, so a long list does not
            // enlarge the row.
            TextBox fileTitle = new TextBox()
            {
              Text = "File Attachments",
              Width = headerBoxWidth,
              Height = 100,
              FontWeight = FontWeights.Bold,
              Margin = new Thickness(0, 0, 0, 0),
              Padding = new Thickness(3, 3, 0, 0),
              Foreground = defaultFG,
              Background = Brushes.Transparent,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Top,
              BorderThickness = new Thickness(0),
              IsTabStop = false,
              IsHitTestVisible = false,
              IsReadOnly = true
            };
            SP27.Children.Add(fileTitle);

            TextBox fileData = new TextBox()
            {
              Text = filetxt,
              Width = bodyBoxWidth + 100,
              Height = 100,
              FontWeight = FontWeights.Normal,
              Margin = new Thickness(0, 0, 0, 0),
              Padding = new Thickness(3, 3, 0, 0),
              Foreground = defaultFG,
              Background = Brushes.WhiteSmoke,
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Top,
              BorderThickness = new Thickness(0),
              IsTabStop = false,
              IsHitTestVisible = true,
              TextWrapping = TextWrapping.Wrap,
              IsReadOnly = true
            };
            SP27.Children.Add(fileData);

            body.Children.Add(SP27);
          }

          // Only the dialog title depends on IsBackorder. Both branches pass the same body, an
          // empty StackPanel, a white brush, an empty string, 520, 490 and an OK button to
          // ScrollerMsgBox. ShowDialog keeps the handler waiting until the box closes.
          if (!purchase.IsBackorder)
          {
            ScrollerMsgBox informationWindow = new ScrollerMsgBox("Purchase Information", new StackPanel(), body, Brushes.White,"", 520, 490, MessageBoxButton.OK);
            informationWindow.ShowDialog();
          }
          else
          {
            ScrollerMsgBox informationWindow = new ScrollerMsgBox("Backorder Information", new StackPanel(), body, Brushes.White, "", 520, 490, MessageBoxButton.OK);
            informationWindow.ShowDialog();
          }
        }
      }
    }


  }
}
