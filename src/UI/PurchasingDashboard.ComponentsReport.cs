/*
 * Builds a read-only report of the components and parts on one purchase and shows it in a modal
 * ScrollerMsgBox. First it fills any empty shared caches: the ComponentDataDictionary singleton
 * and the pricing, parts and quote-item collections on _MainWindow. Then it fetches the purchase,
 * its detail rows and its parts, and fetches awaiting and backorder lists only when the purchase
 * is flagged for them. The parts, quote-item and purchase fetches are retried until they return
 * non-null. Sections are stacked into one vertical panel in a fixed order, ending with a note, and
 * each row is a strip of five fixed-width, non-interactive TextBoxes whose colours mark
 * third-party or custom items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.ComponentModel;
using GraphicsHelper;
using StringHelper;

using PurchaseManager.DataStructures;
using PurchaseManager.Interfaces;
using PurchaseManager.Utilities;

using MySql.Data.MySqlClient;
using PurchaseManager.UI.Helpers;

namespace PurchaseManager.UI
{
  public partial class PurchasingDashboard : Window
  {
    /// <summary>
    /// Takes the purchase id used by every purchase, detail, parts and backorder query below. It
    /// blocks the calling thread for the fetches and for the dialog, and returns only after the
    /// dialog closes.
    /// </summary>
    private void ComponentsReport( string purchaseid )
    {
      // The component catalog is a process-wide singleton, so only the first call that finds it
      // empty reads the XML file, and later calls reuse what was loaded.
      if (ComponentDataDictionary.Instance.Count == 0)
      {
        string supportpath = _MainWindow.SupportPath;
        // The path is built by plain concatenation, so SupportPath must already end with a
        // directory separator for the file to be found.
        string componentsFile = supportpath + "ComponentData.xml";

        ComponentDataDictionary.Instance.ReadComponentDataXML( componentsFile );
      }

      // Pricing is loaded once into _MainWindow. Unlike the fetches below, this call is not
      // retried, so an empty result just leaves later pricing lookups without matches.
      if (_MainWindow.PD_Pricing.Count == 0)
        Utilities.Utilities.GetPDPricing( _MainWindow );

      if (_MainWindow.PartsDictionary.Count == 0)
      {
        // A null result means the fetch did not succeed. A non-null but empty dictionary is kept
        // as it is.
        _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase( false, PDU.Instance.PartsTableName );

        // The loop has no retry limit, so a fetch that keeps returning null keeps this method
        // waiting indefinitely, pausing between attempts.
        while (_MainWindow.PartsDictionary == null)
        {
          Utilities.Utilities.ThreadDelay();

          _MainWindow.PartsDictionary = GALMELIN_Quavivan.GetPartsFromDatabase( false, PDU.Instance.PartsTableName );
        }
      }

      if (_MainWindow.QuoteItemsDictionary.Count == 0)
      {
        // Loads every quote item ("All") into a dictionary of ComponentData lists. The flattened
        // lookup below is built from it.
        _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase( _MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, false );

        while (_MainWindow.QuoteItemsDictionary == null)
        {
          Utilities.Utilities.ThreadDelay();

          _MainWindow.QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase( _MainWindow, PDU.Instance.QuoteItemsTableName, "All", false, false );
        }
      }

      // Flattens all quote-item lists into one lookup by part number. It is used later to judge
      // third-party parts that are missing from the parts table.
      Dictionary<string, ComponentData> cachedComponentData = new Dictionary<string, ComponentData>();

      foreach (List<ComponentData> cISOData in _MainWindow.QuoteItemsDictionary.Values)
      {
        foreach (ComponentData cData in cISOData)
        {
          // For a part number that appears in several lists, the first ComponentData met wins and
          // later duplicates are ignored. Which one is first depends on the dictionary's
          // enumeration order.
          if (!cachedComponentData.ContainsKey( cData.Partnumber ))
          {
            cachedComponentData.Add( cData.Partnumber, cData );
          }
        }
      }

      // The purchase header supplies the AwaitingParts, IsBackorder and ReferencePurchaseID flags
      // that decide which extra sections are fetched and how rows are labelled and priced.
      PurchasesExt purchase = GALMELIN_Operations.GetPurchases( "Purchases", purchaseid, true );

      while (purchase == null)
      {
        Utilities.Utilities.ThreadDelay();

        purchase = GALMELIN_Operations.GetPurchases( "Purchases", purchaseid, true );
      }

      // Detail rows carry each structure's ComponentsDictionary and CustomItemsList, which drive
      // the structure blocks of the report.
      List<PurchasesDetailExt> purchaseDetails = GALMELIN_Operations.GetPurchasesDetails( "PurchasesDetail", purchaseid, true, true, false, false );

      while (purchaseDetails == null)
      {
        Utilities.Utilities.ThreadDelay();

        purchaseDetails = GALMELIN_Operations.GetPurchasesDetails( "PurchasesDetail", purchaseid, true, true, false, false );
      }

      // These are the loose parts and charges, listed after the structure blocks.
      List<PurchasesPartsExt> purchaseParts = GALMELIN_Operations.GetPurchasesPartsExt( "PurchasesParts", purchaseid );

      while (purchaseParts == null)
      {
        Utilities.Utilities.ThreadDelay();

        purchaseParts = GALMELIN_Operations.GetPurchasesPartsExt( "PurchasesParts", purchaseid );
      }

      // These three lists start empty rather than null. That lets the Count checks near the end
      // run for a purchase with neither flag set, and those sections are then simply skipped.
      List<PurchasesDetailExt> awaitingpurchaseDetails = new List<PurchasesDetailExt>();
      List<PurchasesPartsExt> awaitingpurchaseParts = new List<PurchasesPartsExt>();
      List<BasicCompData> backorders = new List<BasicCompData>();

      // The awaiting and backorder queries run only when the purchase is awaiting parts or is a
      // backorder.
      if (purchase.AwaitingParts || purchase.IsBackorder)
      {
        awaitingpurchaseDetails = GALMELIN_Operations.GetPurchasesDetails( "PurchasesDetail.Awaiting", purchaseid, true, true, false, false );

        while (awaitingpurchaseDetails == null)
        {
          Utilities.Utilities.ThreadDelay();

          awaitingpurchaseDetails = GALMELIN_Operations.GetPurchasesDetails( "PurchasesDetail.Awaiting", purchaseid, true, true, false, false );
        }

        awaitingpurchaseParts = GALMELIN_Operations.GetPurchasesPartsExt( "PurchasesParts.Awaiting", purchaseid );

        while (awaitingpurchaseParts == null)
        {
          Utilities.Utilities.ThreadDelay();

          awaitingpurchaseParts = GALMELIN_Operations.GetPurchasesPartsExt( "PurchasesParts.Awaiting", purchaseid );
        }

        // A purchase that is awaiting parts but has no reference id is treated as its own
        // reference. For example, purchase "P100" with an empty ReferencePurchaseID queries
        // backorders with "P100" as both the reference and the current id. This assignment changes
        // the in-memory purchase object.
        if (purchase.ReferencePurchaseID == string.Empty && purchase.AwaitingParts)
          purchase.ReferencePurchaseID = purchase.PurchaseID;

        backorders = GALMELIN_Operations.GetPurchasesBackorder( "Purchases.Backorder", purchase.ReferencePurchaseID, purchaseid );

        while (backorders == null)
        {
          Utilities.Utilities.ThreadDelay();

          backorders = GALMELIN_Operations.GetPurchasesBackorder( "Purchases.Backorder", purchase.ReferencePurchaseID, purchaseid );
        }
      }

      // Sets up the panel styles and columns used to build the report.
      StackPanel scrollPanel = new StackPanel
      {
        Orientation = Orientation.Vertical,
        Margin = new Thickness( 10 )
      };

      // Every header, row and section built below is appended here, and this panel becomes the
      // dialog's content.
      StackPanel scrollInnerPanel = new StackPanel
      {
        Orientation = Orientation.Vertical,
        Margin = new Thickness( 5 )
      };

      // The five column widths are shared by the column headers and by every row in all sections,
      // which keeps the columns aligned. Together they add up to 530.
      double w1 = 100;
      double w2 = 240;
      double w3 = 30;
      double w4 = 80;
      double w5 = 80;

      double fs = 11;

      // fgc and bgc are the current row's colours and are reassigned per row. bgchighlight starts
      // as Khaki for the awaiting sections.
      Brush fgc = Brushes.Black;
      Brush bgc = Brushes.Transparent;
      Brush bgchighlight = Brushes.Khaki;

      FontWeight titleFW = FontWeights.Bold;
      FontWeight bodyFW = FontWeights.Normal;

      // A structure whose ComponentsDictionary is empty is skipped entirely, including its title
      // bar.
      foreach (PurchasesDetailExt detailext in purchaseDetails)
      {
        if (detailext.ComponentsDictionary.Count > 0)
        {
          // The structure title bar shows the part number and description separated by a tab. It
          // has a fixed height of 23, a grey background and bold text.
          TextBox detailTB = new TextBox()
          {
            Text = string.Format( "Structure # {0}\t{1}\n", detailext.PartNumber, detailext.Description ),
            Background = Converter.GetBrushFromHexString( "#FFDBDBDB" ),
            Height = 23,
            Margin = new Thickness( 0, 5, 0, 0 ),
            Padding = new Thickness( 0, 5, 0, 3 ),
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Bottom,
            FontWeight = titleFW,
            FontSize = fs,
            Foreground = this.Foreground,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          scrollInnerPanel.Children.Add( detailTB );

          // Builds the column header strip under each structure title, using the same five widths
          // as the data rows.
          StackPanel spList = new StackPanel
          {
            Orientation = Orientation.Horizontal
          };

          TextBox PNTB = new TextBox()
          {
            Text = "PN",
            Width = w1,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Background = Brushes.Transparent,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = titleFW,
            FontSize = fs,
            Foreground = this.Foreground,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          spList.Children.Add( PNTB );

          TextBox nameTB = new TextBox()
          {
            Text = "Name",
            Width = w2,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Background = Brushes.Transparent,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = titleFW,
            FontSize = fs,
            Foreground = this.Foreground,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          spList.Children.Add( nameTB );

          TextBox qtyTB = new TextBox()
          {
            Text = "Qty",
            Width = w3,
            Margin = new Thickness( 0, 0, 0, 0 ),
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = titleFW,
            FontSize = fs,
            Foreground = this.Foreground,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          spList.Children.Add( qtyTB );

          TextBox retailTB = new TextBox()
          {
            Text = "Retail",
            Width = w4,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Background = Brushes.Transparent,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = titleFW,
            FontSize = fs,
            Foreground = this.Foreground,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          spList.Children.Add( retailTB );

          TextBox retailAdjTB = new TextBox()
          {
            Text = "Adj. Price",
            Width = w5,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Background = Brushes.Transparent,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = titleFW,
            FontSize = fs,
            Foreground = this.Foreground,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          spList.Children.Add( retailAdjTB );

          scrollInnerPanel.Children.Add( spList );

          // Collects this structure's component rows, placed under its column headers.
          StackPanel itemsSP = new StackPanel
          {
            Orientation = Orientation.Vertical,
            Margin = new Thickness( 0, 3, 0, 0 )
          };

          // Each entry is one component of the structure. cdata.Value holds the filename, part
          // number, quantity and prices used below.
          foreach (KeyValuePair<string, BasicCompData> cdata in detailext.ComponentsDictionary)
          {
            // The colours are reset for each component so a highlight from the previous row does
            // not carry over.
            fgc = Brushes.Black;
            bgc = Brushes.Transparent;

            // For normal purchases, rows are resolved through the component catalog and may be
            // highlighted. Backorder purchases take the else branch, which shows the stored part
            // number and description unhighlighted and without prices.
            if (!purchase.IsBackorder)
            {
              // The catalog is keyed by component filename, not by part number. The yellow test
              // uses the catalog's part number to look up pricing.
              if (ComponentDataDictionary.Instance.ContainsKey( cdata.Value.Filename ))
              {
                ComponentData cData = ComponentDataDictionary.Instance[ cdata.Value.Filename ];

                if (_MainWindow.PD_Pricing.ContainsKey( cData.Partnumber ))
                {
                  // A component is yellow (third-party) when its catalog part number has pricing
                  // whose manufacturer is not "QUAVIVAN", compared without regard to case. A
                  // missing catalog or pricing entry leaves it unhighlighted.
                  if (_MainWindow.PD_Pricing[ cData.Partnumber ].Manufacturer.ToUpper() != "QUAVIVAN")
                  {
                    fgc = Brushes.Black;
                    bgc = Brushes.Yellow;
                  }
                }
              }

              // Because && binds tighter than ||, this reads as (the filename is in the
              // structure's custom items) or (the row's own part number has pricing with EngFlag
              // set). It runs after the yellow test, so a row that is both third-party and custom
              // ends up blue.
              if (detailext.CustomItemsList.Count > 0 && detailext.CustomItemsList.Contains( cdata.Value.Filename ) ||
                   _MainWindow.PD_Pricing.ContainsKey( cdata.Value.PartNumber ) && _MainWindow.PD_Pricing[cdata.Value.PartNumber].EngFlag )
              {
                fgc = Brushes.Black;
                bgc = Brushes.SkyBlue;
              }

              StackPanel itemSP = new StackPanel
              {
                Orientation = Orientation.Horizontal
              };

              // If the filename is not in the catalog, the part number column shows "---" and the
              // name column shows the filename in square brackets, so unresolved components stay
              // visible.
              TextBox PNTB2 = new TextBox()
              {
                Text = ( ComponentDataDictionary.Instance.ContainsKey( cdata.Value.Filename ) ? ( ComponentDataDictionary.Instance[ cdata.Value.Filename ].Partnumber ) : "---" ),
                Width = w1,
                Margin = new Thickness( 0, 0, 0, 0 ),
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( PNTB2 );

              TextBox nameTB2 = new TextBox()
              {
                Text = ( ComponentDataDictionary.Instance.ContainsKey( cdata.Value.Filename ) ? ( ComponentDataDictionary.Instance[ cdata.Value.Filename ].Name ) : ( string.Format( "[{0}]", cdata.Value.Filename ) ) ),
                Width = w2,
                Margin = new Thickness( 0, 0, 0, 0 ),
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( nameTB2 );

              // The quantity and both prices come from the structure's own component record, not
              // from the catalog or pricing table.
              TextBox qtyTB2 = new TextBox()
              {
                Text = cdata.Value.Qty.ToString(),
                Width = w3,
                Margin = new Thickness( 0, 0, 0, 0 ),
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( qtyTB2 );

              // Retail and AdjRetail are formatted as currency by Numbers.ConvertToCurrencyText,
              // placed in the Retail and Adj. Price columns.
              TextBox retailPriceTB = new TextBox()
              {
                Text = Numbers.ConvertToCurrencyText( cdata.Value.Retail ),
                Width = w4,
                Margin = new Thickness( 0, 0, 0, 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( retailPriceTB );

              TextBox retailPriceAdjTB = new TextBox()
              {
                Text = Numbers.ConvertToCurrencyText( cdata.Value.AdjRetail ),
                Width = w5,
                Margin = new Thickness( 0, 0, 0, 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( retailPriceAdjTB );

              itemsSP.Children.Add( itemSP );
            }
            else
            {
              StackPanel itemSP = new StackPanel
              {
                Orientation = Orientation.Horizontal
              };

              // Backorder rows use the part number and description stored on the component record,
              // with no catalog lookup. fgc and bgc keep the black-on-transparent values set at
              // the top of the loop.
              TextBox PNTB2 = new TextBox()
              {
                Text = cdata.Value.PartNumber,
                Width = w1,
                Margin = new Thickness( 0, 0, 0, 0 ),
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( PNTB2 );

              TextBox nameTB2 = new TextBox()
              {
                Text = cdata.Value.Description,
                Width = w2,
                Margin = new Thickness( 0, 0, 0, 0 ),
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( nameTB2 );

              TextBox qtyTB2 = new TextBox()
              {
                Text = cdata.Value.Qty.ToString(),
                Width = w3,
                Margin = new Thickness( 0, 0, 0, 0 ),
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( qtyTB2 );

              // Prices are hidden with "---" for backordered components.
              TextBox retailPriceTB = new TextBox()
              {
                Text = "---",
                Width = w4,
                Margin = new Thickness( 0, 0, 0, 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( retailPriceTB );

              TextBox retailPriceAdjTB = new TextBox()
              {
                Text = "---",
                Width = w5,
                Margin = new Thickness( 0, 0, 0, 0 ),
                HorizontalContentAlignment = HorizontalAlignment.Right,
                VerticalContentAlignment = VerticalAlignment.Center,
                Foreground = fgc,
                Background = bgc,
                BorderThickness = new Thickness( 0 ),
                FontWeight = bodyFW,
                FontSize = fs,
                IsHitTestVisible = false,
                IsReadOnly = true,
                IsTabStop = false
              };

              itemSP.Children.Add( retailPriceAdjTB );

              itemsSP.Children.Add( itemSP );
            }
          }

          scrollInnerPanel.Children.Add( itemsSP );
        }
      }

      // Holds the part rows. It is appended to the report even when no rows are added, so it only
      // adds its top margin in that case.
      StackPanel ppanel = new StackPanel()
      {
        Orientation = Orientation.Vertical,
        Margin = new Thickness( 0, 3, 0, 0 )
      };

      // The section title appears only when there is at least one part. It reads "Backordered
      // Parts" for a backorder purchase and "Parts/Charges" otherwise.
      if (purchaseParts.Count > 0)
      {
        TextBox partsTB = new TextBox()
        {
          Text = purchase.IsBackorder ? ( "Backordered Parts" ) :
          (string.Format("Parts/Charges")),
          Background = Converter.GetBrushFromHexString( "#FFDBDBDB" ),
          Height = 23,
          Margin = new Thickness( 0, 5, 0, 0 ),
          Padding = new Thickness( 0, 5, 0, 3 ),
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Bottom,
          FontWeight = titleFW,
          FontSize = fs,
          Foreground = this.Foreground,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        scrollInnerPanel.Children.Add( partsTB );
      }

      // Each loose part becomes one row. Colours are reset first so one part's highlight does not
      // carry into the next.
      foreach (PurchasesPartsExt prt in purchaseParts)
      {
        fgc = Brushes.Black;
        bgc = Brushes.Transparent;

        // Parts whose number is "SURCHARGE", compared case-insensitively, get no row at all, so
        // they appear nowhere in the report.
        if (prt.PartNumber.ToUpper() == "SURCHARGE")
          continue;

        // The parts table is one of two sources that can mark a part as third-party. The
        // quote-item lookup below is the other.
        if (_MainWindow.PartsDictionary.ContainsKey( prt.PartNumber ))
        {
          PartsTableExt partData = _MainWindow.PartsDictionary[ prt.PartNumber ];

          // An empty manufacturer does not count as third-party. Only a non-empty name other than
          // "QUAVIVAN" turns the row yellow.
          if (partData.Manufacturer.ToUpper() != string.Empty && partData.Manufacturer.ToUpper() != "QUAVIVAN" && prt.PartNumber.ToUpper() != "SURCHARGE")
          {
            fgc = Brushes.Black;
            bgc = Brushes.Yellow;
          }
        }

        // A part missing from the parts table can still turn yellow here through its quote-item
        // manufacturer. Either source alone is enough.
        if (cachedComponentData.ContainsKey( prt.PartNumber ) && prt.PartNumber.ToUpper() != "SURCHARGE")
        {
          ComponentData cData = cachedComponentData[ prt.PartNumber ];

          if (cData.Manufacturer.ToUpper() != string.Empty && cData.Manufacturer.ToUpper() != "QUAVIVAN")
          {
            fgc = Brushes.Black;
            bgc = Brushes.Yellow;
          }
        }

        StackPanel partSP = new StackPanel
        {
          Orientation = Orientation.Horizontal
        };

        // Qty and MSRP are shown as the stored text, without reformatting.
        TextBox PNTB2 = new TextBox()
        {
          Text = prt.PartNumber,
          Width = w1,
          Margin = new Thickness( 0, 0, 0, 0 ),
          Foreground = fgc,
          Background = bgc,
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          FontWeight = bodyFW,
          FontSize = fs,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        partSP.Children.Add( PNTB2 );

        TextBox nameTB2 = new TextBox()
        {
          Text = prt.Description,
          Width = w2,
          Margin = new Thickness( 0, 0, 0, 0 ),
          Foreground = fgc,
          Background = bgc,
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          FontWeight = bodyFW,
          FontSize = fs,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        partSP.Children.Add( nameTB2 );

        TextBox qtyTB2 = new TextBox()
        {
          Text = prt.Qty,
          Width = w3,
          Margin = new Thickness( 0, 0, 0, 0 ),
          Foreground = fgc,
          Background = bgc,
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Center,
          VerticalContentAlignment = VerticalAlignment.Center,
          FontWeight = bodyFW,
          FontSize = fs,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        partSP.Children.Add( qtyTB2 );

        // Backorder purchases hide the unit price with "---". Otherwise the raw MSRP text is
        // shown.
        TextBox retailPriceTB = new TextBox()
        {
          Text = purchase.IsBackorder ? ("---") : (prt.MSRP),
          Width = w4,
          Margin = new Thickness( 0, 0, 0, 0 ),
          Foreground = fgc,
          Background = bgc,
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Right,
          VerticalContentAlignment = VerticalAlignment.Center,
          FontWeight = bodyFW,
          FontSize = fs,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        partSP.Children.Add( retailPriceTB );

        double retail = Convert.ToDouble( prt.MSRP );
        double qty = Convert.ToDouble( prt.Qty );

        string ret = Numbers.ConvertToCurrencyText( retail * qty );

        TextBox retailPriceAdjTB = new TextBox()
        {
          Text = purchase.IsBackorder ? ( "---" ) : ( ret ),
          Width = w5,
          Margin = new Thickness( 0, 0, 0, 0 ),
          Foreground = fgc,
          Background = bgc,
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Right,
          VerticalContentAlignment = VerticalAlignment.Center,
          FontWeight = bodyFW,
          FontSize = fs,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        partSP.Children.Add( retailPriceAdjTB );

        ppanel.Children.Add( partSP );
      }

      // The parts panel goes after any structure blocks and before the awaiting sections.
      scrollInnerPanel.Children.Add( ppanel );

      // The awaiting-equipment list shows only a title bar per structure. It lists no component
      // rows or prices.
      if (awaitingpurchaseDetails.Count > 0)
      {
        TextBox outputTB9 = new TextBox()
        {
          Text = "Awaiting Equipment",
          Background = Converter.GetBrushFromHexString( "#FFDBDBDB" ),
          Height = 23,
          Margin = new Thickness( 0, 5, 0, 0 ),
          Padding = new Thickness( 0, 5, 0, 3 ),
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Bottom,
          FontWeight = titleFW,
          FontSize = fs,
          Foreground = this.Foreground,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        scrollInnerPanel.Children.Add( outputTB9 );

        foreach (PurchasesDetailExt detailext in awaitingpurchaseDetails)
        {
          if (detailext.ComponentsDictionary.Count > 0)
          {
            // These structure bars use bgchighlight, Khaki at this point, with normal weight. That
            // sets them apart from the grey, bold structure bars in the main section.
            TextBox detailTB = new TextBox()
            {
              Text = string.Format( "Structure # {0}\t{1}\n", detailext.PartNumber, detailext.Description ),
              Background = bgchighlight,
              Height = 23,
              Margin = new Thickness( 0, 5, 0, 0 ),
              Padding = new Thickness( 0, 5, 0, 3 ),
              BorderThickness = new Thickness( 0 ),
              HorizontalContentAlignment = HorizontalAlignment.Left,
              VerticalContentAlignment = VerticalAlignment.Bottom,
              FontWeight = bodyFW,
              FontSize = fs,
              Foreground = this.Foreground,
              IsHitTestVisible = false,
              IsReadOnly = true,
              IsTabStop = false
            };

            scrollInnerPanel.Children.Add( detailTB );
          }
        }
      }

      // Awaiting parts get their own titled panel, built only when the awaiting parts query
      // returned rows.
      if (awaitingpurchaseParts.Count > 0)
      {
        StackPanel parpanel = new StackPanel()
        {
          Orientation = Orientation.Vertical,
          Margin = new Thickness( 0, 3, 0, 0 )
        };

        TextBox outputTB10 = new TextBox()
        {
          Text = "Awaiting Parts",
          Background = Converter.GetBrushFromHexString( "#FFDBDBDB" ),
          Height = 23,
          Margin = new Thickness( 0, 5, 0, 0 ),
          Padding = new Thickness( 0, 5, 0, 3 ),
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Bottom,
          FontWeight = titleFW,
          FontSize = fs,
          Foreground = this.Foreground,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        scrollInnerPanel.Children.Add( outputTB10 );

        foreach (PurchasesPartsExt prt in awaitingpurchaseParts)
        {
          // Only the foreground is reset per row here. The rows below take their background from
          // bgchighlight rather than bgc.
          fgc = Brushes.Black;

          // Awaiting parts named "SURCHARGE", case-insensitively, are skipped just as in the main
          // parts list.
          if (prt.PartNumber.ToUpper() == "SURCHARGE")
            continue;

          if (_MainWindow.PartsDictionary.ContainsKey( prt.PartNumber ))
          {
            PartsTableExt partData = _MainWindow.PartsDictionary[ prt.PartNumber ];

            if (partData.Manufacturer.ToUpper() != string.Empty && partData.Manufacturer.ToUpper() != "QUAVIVAN" && prt.PartNumber.ToUpper() != "SURCHARGE")
            {
              fgc = Brushes.Black;
              bgchighlight = Brushes.Yellow;
            }
          }

          if (cachedComponentData.ContainsKey( prt.PartNumber ))
          {
            ComponentData cData = cachedComponentData[ prt.PartNumber ];

            if (cData.Manufacturer.ToUpper() != string.Empty && cData.Manufacturer.ToUpper() != "QUAVIVAN" && prt.PartNumber.ToUpper() != "SURCHARGE")
            {
              fgc = Brushes.Black;
              bgc = Brushes.Yellow;
            }
          }

          StackPanel partSP = new StackPanel
          {
            Orientation = Orientation.Horizontal
          };

          // Awaiting part rows never show prices. Both price columns read "---".
          TextBox PNTB2 = new TextBox()
          {
            Text = prt.PartNumber,
            Width = w1,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( PNTB2 );

          TextBox nameTB2 = new TextBox()
          {
            Text = prt.Description,
            Width = w2,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( nameTB2 );

          TextBox qtyTB2 = new TextBox()
          {
            Text = prt.Qty,
            Width = w3,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( qtyTB2 );

          TextBox retailPriceTB = new TextBox()
          {
            Text = "---",
            Width = w4,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( retailPriceTB );

          TextBox retailPriceAdjTB = new TextBox()
          {
            Text = "---",
            Width = w5,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( retailPriceAdjTB );

          parpanel.Children.Add( partSP );
        }

        scrollInnerPanel.Children.Add( parpanel );
      }

      // The final list comes from the backorder query and shows part number, description and
      // quantity, with prices hidden.
      if (backorders.Count > 0)
      {
        // The title stays "Awaiting Items" unless the purchase is a backorder that is not awaiting
        // parts. In that case it reads "Backordered Items" and the rows get a transparent
        // background. A purchase with both flags set keeps "Awaiting Items".
        string textTxt = "Awaiting Items";

        if ( !purchase.AwaitingParts && purchase.IsBackorder )
        {
          textTxt = "Backordered Items";
          bgchighlight = Brushes.Transparent;
        }

        TextBox outputTB11 = new TextBox()
        {
          Text = textTxt,
          Background = Converter.GetBrushFromHexString( "#FFDBDBDB" ),
          Height = 23,
          Margin = new Thickness( 0, 5, 0, 0 ),
          Padding = new Thickness( 0, 5, 0, 3 ),
          BorderThickness = new Thickness( 0 ),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Bottom,
          FontWeight = titleFW,
          FontSize = fs,
          Foreground = this.Foreground,
          IsHitTestVisible = false,
          IsReadOnly = true,
          IsTabStop = false
        };

        scrollInnerPanel.Children.Add( outputTB11 );

        StackPanel parpanel = new StackPanel()
        {
          Orientation = Orientation.Vertical,
          Margin = new Thickness( 0, 3, 0, 0 )
        };

        // Each row uses whatever fgc and bgchighlight hold at this point, since neither is reset
        // inside this loop.
        foreach (BasicCompData prt in backorders)
        {
          StackPanel partSP = new StackPanel
          {
            Orientation = Orientation.Horizontal
          };

          TextBox PNTB2 = new TextBox()
          {
            Text = prt.PartNumber,
            Width = w1,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( PNTB2 );

          TextBox nameTB2 = new TextBox()
          {
            Text = prt.Description,
            Width = w2,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( nameTB2 );

          // BasicCompData.Qty is converted with ToString, while the parts lists above show their
          // Qty text as stored.
          TextBox qtyTB2 = new TextBox()
          {
            Text = prt.Qty.ToString(),
            Width = w3,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( qtyTB2 );

          TextBox retailPriceTB = new TextBox()
          {
            Text = "---",
            Width = w4,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( retailPriceTB );

          TextBox retailPriceAdjTB = new TextBox()
          {
            Text = "---",
            Width = w5,
            Margin = new Thickness( 0, 0, 0, 0 ),
            Foreground = fgc,
            Background = bgchighlight,
            BorderThickness = new Thickness( 0 ),
            HorizontalContentAlignment = HorizontalAlignment.Right,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontWeight = bodyFW,
            FontSize = fs,
            IsHitTestVisible = false,
            IsReadOnly = true,
            IsTabStop = false
          };

          partSP.Children.Add( retailPriceAdjTB );

          parpanel.Children.Add( partSP );
        }

        scrollInnerPanel.Children.Add( parpanel );
      }

      // The note strip is always appended last, after every section, whether or not any section
      // produced rows.
      StackPanel noteSP = new StackPanel()
      {
        Orientation = Orientation.Horizontal,
        Margin = new Thickness( 0, 5, 0, 0 )
      };

      TextBox noteTB = new TextBox()
      {
        Text = string.Format( "Note: " ),
        Background = Brushes.Transparent,
        TextWrapping = TextWrapping.Wrap,
        Padding = new Thickness( 0, 5, 0, 3 ),
        BorderThickness = new Thickness( 0 ),
        HorizontalContentAlignment = HorizontalAlignment.Left,
        VerticalContentAlignment = VerticalAlignment.Top,
        FontWeight = titleFW,
        FontSize = fs,
        Foreground = this.Foreground,
        IsHitTestVisible = false,
        IsReadOnly = true,
        IsTabStop = false
      };

      noteSP.Children.Add( noteTB );

      // The note's text states the colour meanings used by the rows above: yellow for third-party
      // items, blue for custom items.
      TextBox noteTB2 = new TextBox()
      {
        Text = string.Format( "Some DesignTab related charges such as hardware charges are not listed.\nItems highlighted in yellow are 3rd Part Items, items in blue are custom items." ),
        Background = Brushes.Transparent,
        TextWrapping = TextWrapping.Wrap,
        Padding = new Thickness( 0, 5, 0, 3 ),
        BorderThickness = new Thickness( 0 ),
        HorizontalContentAlignment = HorizontalAlignment.Left,
        VerticalContentAlignment = VerticalAlignment.Bottom,
        FontWeight = bodyFW,
        FontSize = fs,
        Foreground = this.Foreground,
        IsHitTestVisible = false,
        IsReadOnly = true,
        IsTabStop = false
      };

      noteSP.Children.Add( noteTB2 );

      scrollInnerPanel.Children.Add( noteSP );

      if (scrollInnerPanel.Children.Count > 0)
      {
        // The assembled panel becomes the dialog's content under the title "Components".
        ScrollerMsgBox structureMsgBox = new ScrollerMsgBox( "Components", scrollInnerPanel, Brushes.WhiteSmoke, 640, 300 );

        // Topmost keeps the dialog above other windows. ShowDialog blocks until it is closed, so
        // this method does not return while the report is open.
        structureMsgBox.Topmost = true;
        structureMsgBox.ShowDialog();
      }
      else
      {
        if (PDU.Instance.DebugBeep)
          Console.Beep( 800, 39 );
      }
    }
  }
}
