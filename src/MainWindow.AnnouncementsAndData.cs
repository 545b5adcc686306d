/*
 * Loads the data that MainWindow keeps in memory and builds the announcement panels from it.
 * Announcements are fetched once, then turned one by one into stacked panels with the newest on
 * top and alternating backgrounds; the same builder also handles writing a new announcement
 * through a modal editor. The XML readers fill the prefix, suffix, sub-component, roto and
 * replacement tables. They clear a table before filling it and mostly report parse errors to the
 * console rather than to the caller, so a bad file can leave a table partly filled. Fetches of
 * announcements, quote items, distributors and user data retry in a loop until they get a non-null
 * result, so each one blocks its caller until data arrives. A small timer pair shows a coloured
 * status message in a TextBox and blanks it again after a delay.
 */
using GraphicsHelper;
using Microsoft.Win32;
using PlayDesignerData.ROTO;
using PlayDesignerData.XML;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using SQLTables;
using StringHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using pdfsharp = PdfSharp.Pdf;

namespace PurchaseManager
{
  /// <summary>
  /// MainWindow.xaml.cs
  /// </summary>
  public partial class MainWindow : Window
  {
    #region Methods
    /// <summary>
    /// Builds one announcement panel and inserts it at the top of AnnoucementsVerticalStack. An
    /// empty Title selects the create path: a modal editor collects the header, date and content,
    /// and the result is both shown and passed to GALMELIN_Operations.CreatePurchasesAnnouncement.
    /// Any other Title, including null, selects the display path, which shows the given record
    /// unchanged. Both paths build the same layout: a narrow spacer, a column holding the header
    /// and the date, and a read-only rich text box for the content.
    /// </summary>
    private void CreateAnnouncement(AnnouncementData announcement)
    {
      if (announcement.Title == string.Empty)
      {
        // These two brushes are used only to alternate row backgrounds; see the comparison with
        // the top panel further down.
        Brush transLightBlueBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD9F0F7");
        Brush transWhiteBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFFBFBFB");

        Window newAnnouncementWindow = new Window
        {
          Width = 615,
          MinWidth = 615,
          Height = 320,
          MinHeight = 320,
          Title = "New Announcement",
          WindowStartupLocation = WindowStartupLocation.CenterScreen
        };

        StackPanel AnnouncementMaster = new StackPanel
        {
          Orientation = Orientation.Horizontal,
          Margin = new Thickness(0, 0, 0, 0)
        };

        DockPanel masterPanel = new DockPanel();
        PurchaseManager.UI.Helpers.RichTextEditor editorControl = new PurchaseManager.UI.Helpers.RichTextEditor(true); ;

        // The editor is given a fresh empty document, so it opens blank whatever the control held
        // before.
        editorControl.RichTextControl.Document = new FlowDocument();

        // IsHitTestVisible is false, so the displayed content cannot be clicked, selected or
        // edited in the list.
        RichTextBox announcementContent = new RichTextBox
        {
          MaxWidth = 655,
          MinHeight = 30,
          FontSize = 14,
          FontWeight = FontWeights.Normal,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(5, 0, 0, 0),
          Padding = new Thickness(0, 5, 5, 5),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
          IsHitTestVisible = false,
        };

        masterPanel.Children.Add(editorControl);
        newAnnouncementWindow.Content = masterPanel;
        // ShowDialog blocks until the editor window is closed, so the header, date and content are
        // read from the editor only after the user is done.
        newAnnouncementWindow.ShowDialog();

        // Closing the editor with no header and no content creates nothing.
        if (string.IsNullOrWhiteSpace(editorControl.AnnouncementHeader) && string.IsNullOrWhiteSpace(new TextRange(editorControl.RichTextControl.Document.ContentStart, editorControl.RichTextControl.Document.ContentEnd).Text)) return;

        StackPanel AnnouncementBlock = new StackPanel
        {
          Orientation = Orientation.Vertical,
        };

        StackPanel headerDateStackPanel = new StackPanel
        {
          Orientation = Orientation.Horizontal,
        };

        TextBox headerDateSpacer = new TextBox
        {
          Text = string.Empty,
          Width = 5,
          Height = 26,
          FontSize = 14,
          FontWeight = FontWeights.Normal,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(0, 0, 0, 0),
          Padding = new Thickness(3, 0, 3, 0),
          HorizontalContentAlignment = HorizontalAlignment.Right,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          IsHitTestVisible = false
        };

        headerDateStackPanel.Children.Add(headerDateSpacer);

        TextBox announcementHeader = new TextBox
        {
          Text = editorControl.AnnouncementHeader,
          Width = 250,
          Height = 30,
          FontSize = 14,
          FontWeight = FontWeights.Bold,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(0, 0, 0, 0),
          Padding = new Thickness(0, 0, 5, 5),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          IsHitTestVisible = false
        };

        AnnouncementBlock.Children.Add(announcementHeader);

        TextBox announcementDate = new TextBox
        {
          Text = editorControl.AnnouncementDate,
          Width = 250,
          Height = 30,
          FontSize = 14,
          FontWeight = FontWeights.Normal,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(0, 0, 0, 0),
          Padding = new Thickness(0, 0, 5, 5),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          IsHitTestVisible = false
        };

        AnnouncementBlock.Children.Add(announcementDate);

        headerDateStackPanel.Children.Add(AnnouncementBlock);

        // The display box gets its own copy of the editor's document, because a FlowDocument can
        // be hosted by only one RichTextBox at a time.
        announcementContent.Document = CopyFlowDocumentFromRTB(editorControl.RichTextControl);

        AnnouncementMaster.Children.Add(headerDateStackPanel);
        AnnouncementMaster.Children.Add(announcementContent);

        // The string built from this character set and length 14 becomes the new record's
        // AnnouncementID.
        string rndString = StringUtilities.CreateString("0123456789ABCDEFGHIJKLMNO", 14);
        // The new panel takes the opposite background to the panel currently on top. Example: with
        // an empty stack, tb is the white brush, so the first panel is light blue; the next one
        // sees light blue on top and gets white; the third gets light blue again. Each panel
        // inserted by this method is a StackPanel, which the cast relies on.
        Brush tb = AnnoucementsVerticalStack.Children.Count > 0 ? (AnnoucementsVerticalStack.Children[0] as StackPanel).Background : transWhiteBrush;

        // The brushes are compared by their ToString text, not by reference.
        if (tb.ToString() != transWhiteBrush.ToString()) AnnouncementMaster.Background = transWhiteBrush;
        else AnnouncementMaster.Background = transLightBlueBrush;

        // Index 0 puts the panel first. UpdateLayout runs before ScrollToTop so that the scroll
        // acts on a layout that already includes the new panel.
        AnnoucementsVerticalStack.Children.Insert(0, AnnouncementMaster);
        AnnoucementsVerticalStack.UpdateLayout();
        AnnoucementsScroller.ScrollToTop();

        // The parameter is reassigned to a new record. This does not change the caller's variable.
        // Its content is a second copy of the document, separate from the one now shown in the
        // list.
        announcement = new AnnouncementData
        {
          AnnouncementID = rndString,
          SortOrder = 0,
          Date = editorControl.AnnouncementDate,
          Title = editorControl.AnnouncementHeader,
          ContentFD = CopyFlowDocumentFromRTB(editorControl.RichTextControl)
        };

        // The record is passed on only after the panel is already on screen.
        GALMELIN_Operations.CreatePurchasesAnnouncement(announcement);
      }
      else
      {
        Brush transLightBlueBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFD9F0F7");
        Brush transWhiteBrush = GraphicsHelper.Converter.GetBrushFromHexString("#FFFBFBFB");

        StackPanel AnnouncementMaster = new StackPanel
        {
          Orientation = Orientation.Horizontal,
          Margin = new Thickness(0, 0, 0, 0)
        };

        DockPanel masterPanel = new DockPanel();

        RichTextBox announcementContent = new RichTextBox
        {
          MaxWidth = 480,
          MinHeight = 30,
          FontSize = 14,
          FontWeight = FontWeights.Normal,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(5, 0, 0, 0),
          Padding = new Thickness(0, 5, 5, 5),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
          IsHitTestVisible = false,
        };

        // A document that already belongs to a RichTextBox cannot be hosted by a second one. If
        // ContentFD has a parent, that parent is first given an empty document, which releases
        // ContentFD so the new box can take it over.
        if (announcement.ContentFD.Parent == null) announcementContent.Document = announcement.ContentFD;
        else
        {
          RichTextBox rtb = announcement.ContentFD.Parent as RichTextBox;
          rtb.Document = new FlowDocument();
          announcementContent.Document = announcement.ContentFD;
        }

        StackPanel AnnouncementBlock = new StackPanel
        {
          Orientation = Orientation.Vertical,
        };

        StackPanel headerDateStackPanel = new StackPanel
        {
          Orientation = Orientation.Horizontal,
        };

        TextBox headerDateSpacer = new TextBox
        {
          Text = string.Empty,
          Width = 5,
          Height = 26,
          FontSize = 14,
          FontWeight = FontWeights.Normal,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(0, 0, 0, 0),
          Padding = new Thickness(3, 0, 3, 0),
          HorizontalContentAlignment = HorizontalAlignment.Right,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          IsHitTestVisible = false
        };

        headerDateStackPanel.Children.Add(headerDateSpacer);

        TextBox announcementHeader = new TextBox
        {
          Text = announcement.Title,
          Width = 250,
          Height = 30,
          FontSize = 14,
          FontWeight = FontWeights.Bold,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(0, 0, 0, 0),
          Padding = new Thickness(0, 0, 5, 5),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          IsHitTestVisible = false
        };

        AnnouncementBlock.Children.Add(announcementHeader);

        TextBox announcementDate = new TextBox
        {
          Text = announcement.Date,
          Width = 250,
          Height = 30,
          FontSize = 14,
          FontWeight = FontWeights.Normal,
          BorderThickness = new Thickness(0),
          Background = Brushes.Transparent,
          Margin = new Thickness(0, 0, 0, 0),
          Padding = new Thickness(0, 0, 5, 5),
          HorizontalContentAlignment = HorizontalAlignment.Left,
          VerticalContentAlignment = VerticalAlignment.Center,
          VerticalAlignment = VerticalAlignment.Top,
          IsHitTestVisible = false
        };

        AnnouncementBlock.Children.Add(announcementDate);

        headerDateStackPanel.Children.Add(AnnouncementBlock);

        AnnouncementMaster.Children.Add(headerDateStackPanel);
        AnnouncementMaster.Children.Add(announcementContent);

        // Same alternation as in the create path: the new panel takes the opposite of the top
        // panel's background.
        Brush tb = AnnoucementsVerticalStack.Children.Count > 0 ? (AnnoucementsVerticalStack.Children[0] as StackPanel).Background : transWhiteBrush;

        if (tb.ToString() != transWhiteBrush.ToString()) AnnouncementMaster.Background = transWhiteBrush;
        else AnnouncementMaster.Background = transLightBlueBrush;

        AnnoucementsVerticalStack.Children.Insert(0, AnnouncementMaster);
        AnnoucementsVerticalStack.UpdateLayout();
        AnnoucementsScroller.ScrollToTop();
      }
    }

    /// <summary>
    /// Empties the cached announcements, images and lead times before they are loaded again.
    /// </summary>
    private void ClearAllData()
    {
      Announcements.Clear();
      // Removing the panels as well means the next CreateAnnouncement sees an empty stack and
      // starts the alternation again with the light blue brush.
      AnnoucementsVerticalStack.Children.Clear();
      RequiredImageFiles.Clear();
      LeadTimesDictionary.Clear();
    }

    /// <summary>
    /// Loads the announcements and shows them, newest at the top.
    /// </summary>
    private void GetAnnouncements()
    {
      // No limit is placed on the number of retries: the loop waits with ThreadDelay and calls
      // again until the result is not null.
      Announcements = GALMELIN_Operations.GetAnnouncementDataFromDatabase("PurchasesAnnouncements");

      while (Announcements == null)
      {
        Utilities.Utilities.ThreadDelay();
        Announcements = GALMELIN_Operations.GetAnnouncementDataFromDatabase("PurchasesAnnouncements");
      }

      // Each announcement goes in at the top, so they are created from oldest to newest.
      foreach (AnnouncementData announcement in Announcements.OrderBy(a => DateTime.Parse(a.Date, System.Globalization.CultureInfo.GetCultureInfo("en-us"))))
      {
        // Records are sorted by their Date parsed with en-US rules, and a date that does not parse
        // throws out of this method. A record whose Title is empty would take CreateAnnouncement's
        // create path and open the editor dialog.
        CreateAnnouncement(announcement);
      }
    }

    /// <summary>
    /// A separate copy of the editor's document, so the editor keeps its own.
    /// </summary>
    private FlowDocument CopyFlowDocumentFromRTB(RichTextBox rtb)
    {
      FlowDocument copy = new FlowDocument();
      TextRange source = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);

      using (MemoryStream ms = new MemoryStream())
      {
        // Saving and loading in XamlPackage format carries the formatting and embedded images into
        // the new document, which shares no elements with the source.
        source.Save(ms, DataFormats.XamlPackage);
        TextRange target = new TextRange(copy.ContentStart, copy.ContentEnd);
        target.Load(ms, DataFormats.XamlPackage);
      }

      return copy;
    }

    /// <summary>
    /// Rebuilds the long-prefix table, the post suffix lists and the sub-component corrections from
    /// one XML file. A missing file throws; any later error is written to the console, and the
    /// tables can be left partly filled.
    /// </summary>
    private void ReadAXDataXML(string fileName)
    {
      List<string> duplicatePartNumbers = new List<string>();

      // The existence check comes before the try block and before any Clear call, so a missing
      // file throws to the caller and all tables keep their earlier contents.
      if (!File.Exists(fileName))
      {
        throw new ArgumentException(fileName + " does not exist!");
      }

      try
      {
        LongPrefixes.Clear();

        XDocument root = XDocument.Load(fileName);

        // Only prefixes marked Active="YES" (any letter case) are loaded, in prefix order; for a
        // repeated prefix, only the first entry is used.
        IEnumerable<XElement> prefixElements = from prefix in root.Root.Element("LongPrefixes").Descendants("Prefix").OrderBy(prefix => prefix.Attribute("Prefix").Value) where prefix.Attribute("Active").Value.ToUpper() == "YES" select prefix;

        // A Prefix element without a Prefix, Active or AXPrefix attribute throws a
        // NullReferenceException, which the catch at the end turns into a console message.
        foreach (XElement element in prefixElements)
        {
          string groupPrefix = element.Attribute("Prefix").Value;
          string axPrefix = element.Attribute("AXPrefix").Value;

          if (!LongPrefixes.ContainsKey(groupPrefix)) LongPrefixes.Add(groupPrefix, axPrefix);
        }

        // Each direct child of Posts is one group named by its element name. Example:
        // <Posts><X><S>a</S><S>b</S></X></Posts> gives SuffixDictionary["X"] = [a, b] and
        // FilenameSuffixDictionary["a"] = "X". A repeated group name is skipped in full.
        SuffixDictionary.Clear();

        IEnumerable<XElement> suffixElements = from suffix in root.Root.Element("Posts").Elements() select suffix;

        foreach (XElement element in suffixElements)
        {
          if (!SuffixDictionary.ContainsKey(element.Name.LocalName))
          {
            string key = element.Name.LocalName;

            SuffixDictionary.Add(key, new List<string>());

            foreach (XElement el in element.Descendants())
            {
              SuffixDictionary[key].Add(el.Value);

              // FilenameSuffixDictionary is not cleared in this method, so entries add up across
              // loads. When a value appears in more than one group, the first group seen keeps it.
              if (!FilenameSuffixDictionary.ContainsKey(el.Value)) FilenameSuffixDictionary.Add(el.Value, key);
            }
          }
        }

        SubComponentCorrections.Clear();

        // The SubComponentCorrections section is optional; without it the table just stays empty.
        if (root.Root.Element("SubComponentCorrections") != null)
        {
          IEnumerable<XElement> correctionElements = from item in root.Root.Element("SubComponentCorrections").Elements() select item;

          foreach (XElement element in correctionElements)
          {
            // An entry with no PartNumber attribute or an empty one is skipped. For a repeated
            // part number, only the first entry is used.
            if (element.Attribute("PartNumber") != null && element.Attribute("PartNumber").Value != string.Empty)
            {
              string part = element.Attribute("PartNumber").Value;

              if (!SubComponentCorrections.ContainsKey(part))
              {
                IEnumerable<XElement> childElements = from item in element.Elements() select item;
                string newPartNumber = string.Empty;
                IEnumerable<string> partElements = from item in childElements where item != null && item.Name == "NewPN" select item.Value;

                // NewPN is used only when it occurs exactly once. Zero or several NewPN children
                // leave the new part number empty. NewItemType follows the same rule below.
                if (partElements.Count() == 1) newPartNumber = partElements.First();

                string newItemType = string.Empty;
                IEnumerable<string> itemTypeElements = from item in childElements where item != null && item.Name == "NewItemType" select item.Value;

                if (itemTypeElements.Count() == 1) newItemType = itemTypeElements.First();

                IEnumerable<string> subPrefixElements = from item in childElements where item != null && item.Name == "Prefix" select item.Value;
                List<string> newPrefixes = new List<string>();

                // Every Prefix child is collected in document order. With none, the list is empty
                // rather than null.
                if (subPrefixElements.Count() > 0) newPrefixes = subPrefixElements.ToList();

                AXSubCompCorrection acd = new AXSubCompCorrection { NewPartNumber = newPartNumber, NewItemType = newItemType, PrefixList = newPrefixes };

                if (!SubComponentCorrections.ContainsKey(part)) SubComponentCorrections.Add(part, acd);
                else duplicatePartNumbers.Add(part);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure after the prefix table is cleared ends here. Tables not yet reached keep
        // their cleared or earlier state.
        Console.WriteLine(ex.Message);
      }
    }

    /// <summary>
    /// Fills RotoData.RotoTubeDictionary and RotoData.RotoTwisterDictionary from one XML file,
    /// keyed by component filename and then by tag. A missing file does nothing and does not throw.
    /// Each section is optional, and a section's dictionary is replaced only after all of that
    /// section has been read.
    /// </summary>
    public void ReadRotoDataXML(string fileName)
    {
      string dupKeys = string.Empty;

      if (System.IO.File.Exists(fileName))
      {
        try
        {
          XDocument root = XDocument.Load(fileName);

          if (root.Root.Element("TubeSectionData") != null)
          {
            IEnumerable<XElement> componentElements = from cd in root.Root.Element("TubeSectionData").Descendants("Component") select cd;
            Dictionary<string, Dictionary<string, PlayDesignerData.ROTO.TubeDataClass>> dsData = new Dictionary<string, Dictionary<string, PlayDesignerData.ROTO.TubeDataClass>>();

            foreach (XElement component in componentElements)
            {
              string filename = component.Element("Filename").Value.ToString();
              Dictionary<string, TubeDataClass> subComponentDataDict = new Dictionary<string, TubeDataClass>();
              IEnumerable<XElement> subComponentElements = from td in component.Descendants("TubeSection") select td;
              // Sections are tagged 1, 2, 3… in document order, and the tag's string form is the
              // inner key. Example: a component with three TubeSection children gives keys "1",
              // "2" and "3".
              int tagger = 1;

              foreach (XElement element in subComponentElements)
              {
                PlayDesignerData.ROTO.TubeDataClass subcompdata = new PlayDesignerData.ROTO.TubeDataClass
                {
                  Filename = filename,
                  Name = element.Attribute("Name").Value,
                  TrimDrill = element.Attribute("TrimDrill").Value,
                  Prefix = element.Attribute("Prefix").Value,
                  Tag = tagger
                };

                subComponentDataDict.Add(tagger.ToString(), subcompdata);
                tagger++;
              }
              // Add throws if a filename is repeated in the tube section. The catch then skips the
              // assignment below and the whole twister section, so both ROTO dictionaries keep
              // their earlier values.
              dsData.Add(filename, subComponentDataDict);
            }
            // After the replace, the file's prefix-to-TrimDrill pairs are merged into
            // _RotoTubePrefixDictionary.
            PlayDesignerData.ROTO.RotoData.RotoTubeDictionary = dsData;
            foreach (KeyValuePair<string, Dictionary<string, PlayDesignerData.ROTO.TubeDataClass>> d in PlayDesignerData.ROTO.RotoData.RotoTubeDictionary)
            {
              foreach (PlayDesignerData.ROTO.TubeDataClass t in d.Value.Values)
              {
                // _RotoTubePrefixDictionary is never cleared, so it merges with earlier loads;
                // within a file, the first TrimDrill seen for a prefix is kept.
                if (!_RotoTubePrefixDictionary.ContainsKey(d.Key)) _RotoTubePrefixDictionary.Add(d.Key, new Dictionary<string, string> { { t.Prefix, t.TrimDrill } });
                else if (_RotoTubePrefixDictionary.ContainsKey(d.Key))
                {
                  if (!_RotoTubePrefixDictionary[d.Key].ContainsKey(t.Prefix)) _RotoTubePrefixDictionary[d.Key].Add(t.Prefix, t.TrimDrill);
                }
              }
            }
          }

          if (root.Root.Element("TwisterSectionData") != null)
          {
            IEnumerable<XElement> componentElements = from cd in root.Root.Element("TwisterSectionData").Descendants("Component") select cd;
            Dictionary<string, Dictionary<string, PlayDesignerData.ROTO.TwisterDataClass>> dsData = new Dictionary<string, Dictionary<string, PlayDesignerData.ROTO.TwisterDataClass>>();

            foreach (XElement component in componentElements)
            {
              string filename = component.Element("Filename").Value.ToString();
              Dictionary<string, TwisterDataClass> subComponentDataDict = new Dictionary<string, TwisterDataClass>();
              IEnumerable<XElement> subComponentElements = from td in component.Descendants("TwisterSection") select td;
              int tagger = 1;

              foreach (XElement element in subComponentElements)
              {
                PlayDesignerData.ROTO.TwisterDataClass subcompdata = new PlayDesignerData.ROTO.TwisterDataClass
                {
                  Filename = filename,
                  Name = element.Attribute("Name").Value,
                  Prefix = element.Attribute("Prefix").Value,
                  Tag = tagger
                };

                subComponentDataDict.Add(tagger.ToString(), subcompdata);
                tagger++;
              }

              // Here a repeated filename is skipped rather than thrown, so the first component
              // with that filename wins.
              if (!dsData.ContainsKey(filename)) dsData.Add(filename, subComponentDataDict);
              else dupKeys += string.Format("Duplicate key: {0}\n", filename);
            }
            PlayDesignerData.ROTO.RotoData.RotoTwisterDictionary = dsData;
          }
        }
        catch (Exception ex)
        {
          // Missing Filename elements or attributes also end up here, after the tube data may
          // already have been replaced.
          Console.WriteLine(ex.Message);
        }
      }
    }

    /// <summary>
    /// Optionally refreshes pricing first, then replaces QuoteItemsDictionary with a full fetch
    /// ("All") from the configured table. getpricing is also passed on to the fetch.
    /// </summary>
    public void GetQuoteItemsData(bool getpricing = true)
    {
      if (getpricing) Utilities.Utilities.GetPDPricing(this);
      QuoteItemsDictionary.Clear();

      QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(this, PurchaseManager.DataStructures.PDU.Instance.QuoteItemsTableName, "All", true, getpricing);

      // The fetch is retried, with ThreadDelay between tries, until it returns a non-null
      // dictionary; there is no limit on attempts.
      while (QuoteItemsDictionary == null)
      {
        Utilities.Utilities.ThreadDelay();
        QuoteItemsDictionary = GALMELIN_Quavivan.GetQuoteItemsFromDatabase(this, PurchaseManager.DataStructures.PDU.Instance.QuoteItemsTableName, "All", true, getpricing);
      }
    }

    /// <summary>
    /// Returns the distributor companies, each with PriceAdjustment set. When _LoadFromDatabase is
    /// false, the result is an empty dictionary and nothing else is fetched.
    /// </summary>
    private Dictionary<string, PurchaseManager.DataStructures.DistributorCompanyExt> GetDistributorDataFromDatabase()
    {
      Dictionary<string, PurchaseManager.DataStructures.DistributorCompanyExt> distributorCompanies = new Dictionary<string, PurchaseManager.DataStructures.DistributorCompanyExt>();

      if (_LoadFromDatabase)
      {
        distributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PurchaseManager.DataStructures.PDU.Instance.DistributorCompaniesTable, true);

        while (distributorCompanies == null)
        {
          Utilities.Utilities.ThreadDelay();
          distributorCompanies = GALMELIN_Quavivan.GetDistributorCompanies(PurchaseManager.DataStructures.PDU.Instance.DistributorCompaniesTable, true);
        }
      }

      foreach (KeyValuePair<string, PurchaseManager.DataStructures.DistributorCompanyExt> dc in distributorCompanies)
      {
        // The credentials and the user lookup do not depend on the company being processed, so
        // every company receives the same adjustment factor.
        HardwareCredentials hc = Hardware.GetPlayDesignerCredentials("C");

        PurchaseManager.DataStructures.PlayDesignerUserExt pdu = new PurchaseManager.DataStructures.PlayDesignerUserExt
        {
          HardwareID = hc.HardwareID,
          CPU_ID = hc.CPUID,
          HDD_Name = hc.HDD_Name,
          HDD_Serial = hc.HDD_Serial,
          BIOS_SM = hc.BIOS_SM,
          BIOS_Serial = hc.HDD_Serial,
          BIOS_Caption = hc.BIOS_Caption,
          BIOS_Maker = hc.BIOS_Maker
        };

        PurchaseManager.DataStructures.PlayDesignerUserExt pduNamed = GALMELIN_Quavivan.GetPlayDesignerUserData(pdu, _UID);

        // Retries with ThreadDelay until the user lookup returns a non-null result.
        while (pduNamed == null)
        {
          Utilities.Utilities.ThreadDelay();
          pduNamed = GALMELIN_Quavivan.GetPlayDesignerUserData(pdu, _UID);
        }

        if (pduNamed.Company_Name != string.Empty)
        {
          dc.Value.PriceAdjustment = Convert.ToDouble(pduNamed.PriceAdjustment);
        }
        else
        {
          dc.Value.PriceAdjustment = 1;
        }
      }

      return distributorCompanies;
    }

    /// <summary>
    /// Finds the first distributor whose Company_Name matches exactly. One fixed company name is
    /// swapped for another fixed name before matching.
    /// </summary>
    public PurchaseManager.DataStructures.DistributorCompanyExt GetDistributorFromCompanyName(string companyname)
    {
      PurchaseManager.DataStructures.DistributorCompanyExt dce = new PurchaseManager.DataStructures.DistributorCompanyExt();
      string compname = companyname == "Quavivan Systems" ? "Belrerio Craft, Inc." : companyname;

      foreach (KeyValuePair<string, PurchaseManager.DataStructures.DistributorCompanyExt> kvp in _DistributorCompanies)
      {
        if (kvp.Value.Company_Name == compname) return kvp.Value;
      }

      // With no match, a new empty DistributorCompanyExt is returned, so callers never get null
      // from this method.
      return dce;
    }

    /// <summary>
    /// Returns the first distributor whose Company_Name_Abbrev matches, or a new empty object if
    /// none does. The company that GetDistributorFromCompanyName substitutes in is always skipped,
    /// even when its abbreviation matches.
    /// </summary>
    public PurchaseManager.DataStructures.DistributorCompanyExt GetDistributorFromAbbrev(string abbrev)
    {
      PurchaseManager.DataStructures.DistributorCompanyExt dce = new PurchaseManager.DataStructures.DistributorCompanyExt();

      foreach (KeyValuePair<string, PurchaseManager.DataStructures.DistributorCompanyExt> kvp in _DistributorCompanies)
      {
        if (kvp.Value.Company_Name == "Belrerio Craft, Inc.")
        { }
        else if (kvp.Value.Company_Name_Abbrev == abbrev)
        {
          dce = kvp.Value;
          break;
        }
      }

      return dce;
    }
    #endregion

    #region DelayTimer
    /// <summary>
    /// Shows message in tb in the given colour and arms DelayTimer with the given interval.
    /// ClearText records tb so that DelayTimer_Tick knows which box to blank.
    /// </summary>
    private void DelayTimer_Write(System.Windows.Controls.TextBox tb, string message, Brush colorBrush, int delay)
    {
      tb.Foreground = colorBrush;

      DelayTimer.Enabled = true;
      DelayTimer.Interval = delay;
      tb.Text = message;
      DelayTimer.Start();
      DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
      // A second call before the tick replaces ClearText, so only the most recent box is cleared
      // and the earlier message stays.
      ClearText = tb;
    }

    /// <summary>
    /// Stopping the timer first makes each DelayTimer_Write produce one clear, not a repeating one.
    /// </summary>
    private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
    {
      DelayTimer.Stop();

      if (ClearText is TextBox)
      {
        TextBox tb = ClearText as TextBox;
        tb.Text = string.Empty;
      }
    }
    #endregion

    /// <summary>
    /// Fills ReplacementLogXML from Components/Component and SwingSubXML from SwingSubs/swingsub.
    /// Element and attribute names are matched case-sensitively. A missing file clears only
    /// ReplacementLogXML and leaves SwingSubXML as it was.
    /// </summary>
    public void GetReplacementLogFromXML(string filepath)
    {
      if (File.Exists(filepath))
      {
        // Load runs outside the try, so a file that is not well-formed XML throws to the caller.
        XDocument root = XDocument.Load(filepath);

        try
        {
          // Both tables are cleared before reading. A missing section or required attribute ends
          // the read at the catch, leaving the tables partly filled.
          ReplacementLogXML.Clear();
          SwingSubXML.Clear();

          IEnumerable<XElement> componentElemenets = from elem in root.Root.Element("Components").Descendants("Component")
                                                     select elem;

          foreach (XElement component in componentElemenets)
          {
            ReplacementLogData rld = new ReplacementLogData
            {
              Name = component.Attribute("Name").Value.ToString(),
              PartNumber = component.Attribute("PartNumber").Value.ToString(),
              Family = component.Attribute("Family").Value.ToString(),
              FileName = component.Attribute("FileName").Value.ToString(),
              NewFileName = component.Attribute("NewFileName").Value.ToString()
            };

            // Entries are keyed by FileName; for a repeated FileName the first entry is kept.
            if (!ReplacementLogXML.ContainsKey(rld.FileName)) ReplacementLogXML.Add(rld.FileName, rld);
          }

          IEnumerable<XElement> swingSubElements = from elem in root.Root.Element("SwingSubs").Descendants("swingsub")
                                                   select elem;

          foreach (XElement swingsub in swingSubElements)
          {
            SwingSubData ssd = new SwingSubData
            {
              Filename = swingsub.Attribute("Filename").Value.ToString(),
              Bay = swingsub.Attribute("Bay").Value.ToString(),
              Seat1 = swingsub.Attribute("Seat1").Value.ToString(),
              Seat2 = swingsub.Attribute("Seat2").Value.ToString(),
              Orientation = swingsub.Attribute("Orientation") != null ? swingsub.Attribute("Orientation").Value.ToString() : string.Empty
            };

            // Orientation is the one optional attribute and becomes an empty string when absent.
            // For a repeated Filename, the first swing sub is kept.
            if (!SwingSubXML.ContainsKey(ssd.Filename)) SwingSubXML.Add(ssd.Filename, ssd);
          }
        }
        catch { Console.WriteLine("Error reading ReplacementLog xml file"); }
      }
      else ReplacementLogXML.Clear();
    }

    #region WindowButtons
    private void HelpCommand_Click(object sender, RoutedEventArgs e)
    {
      System.Windows.MessageBox.Show(string.Format("Help documentation unavailable at this time."), "Help", MessageBoxButton.OK, MessageBoxImage.Asterisk);
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      // Closing goes through KillApp with a reason string rather than only closing the window.
      KillApp("Close Button Click");
    }
    #endregion
  }
}
