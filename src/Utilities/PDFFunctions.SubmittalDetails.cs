using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Security.RightsManagement;

namespace PurchaseManager.Utilities
{
	public partial class PDFFunctions
	{
		private static List<PdfPage> CreateLegacyPurchaseDetails(PdfDocument document, PurchasesExt purchase)
		{
			List<PdfPage> pages = new List<PdfPage>();

			try
			{
				var dataList = new List<DesignTabInformation>();

				//Just go ahead and load the detail.  Nothing here should create a new page.
				foreach (var item in purchase.Detail)
				{
					DesignTabInformation DesignTabInfo = new DesignTabInformation()
					{
						StructureName = item.Description,
						StructureNumber = item.PartNumber,
						ComponentsDictionary = item.ComponentsDictionary,
						PurchaseID = purchase.PurchaseID,
						PromoCode = item.PromoCode,
						Discount = item.Discount != "---" ? Convert.ToDouble(item.Discount.Replace("%", "")) : 0,
						Price = item.MSRP != "---" ? StringHelper.Numbers.GetDoubleFromCurrency(item.MSRP) : 0,
						CurrentPrice = item.MSRP != "---" ? item.MSRP : "0",
						ProductType = item.ProductType,
						MountingType = item.MountingType,
						SMInfo = item.MountingType == "Surface_Mount" ?
							string.Format("{0}", item.SMInfo) : string.Empty,
						AgeRange = item.AgeRange,
						PostMaterial = item.PostMaterial,
						UseZone = item.UseZone,
						Qty = item.Qty,
						ThumbnailByteArray = item.Image != null && item.Image != string.Empty ? Utilities.DecodeToBytes(item.Image) : null
					};
					dataList.Add(DesignTabInfo);
				}

				// Page capacity in slots; a structure line item always costs 4 slots, so a full
				// page holds _SlotsPerPage structures.
				int CurrentSlots = _SlotsPerPage * 4;
				//Go through the structures first and see if we can pare it down to less pages.;
				var TotalStructuresSpace = purchase.Detail.Count() * 4; //total space needed in slots
				var StructurePages = Math.Ceiling((double)TotalStructuresSpace); //create the required pages, thennnnn we need to calculate the parts.
				int RunningStructurePages = 0;
				double RunningStructureSlots = 0;

				//calculate the cost of the parts.
				if (purchase.Parts.Count > 0)
				{
					int PartSlots = CurrentSlots;
					foreach (var part in purchase.Parts)
					{
						int SlotCost = GetSlotCostForSCPart(part);

						RunningStructureSlots += SlotCost;
					}
				}

				var BOStructureDataList = new List<BasicCompData>();

				//We now potentially have backordered structures.
				foreach (var BOCollection in purchase.BackorderItems.Values)
				{
					foreach (var BO in BOCollection)
						BOStructureDataList.Add(BO);
				}

				if (BOStructureDataList.Count > 0)
				{
					int BO_Slots = CurrentSlots;

					foreach (var BOStructure in BOStructureDataList)
					{
						RunningStructureSlots += 1;
					}
				}


				int CurrentPage = 2;
				var PartStructures = purchase.BackorderItems.Count > 0 ? Utilities.ConvertBasicCompDataToPartsTable(_MainWindow, BOStructureDataList) : new List<PartsTableExt>();
				var PartStructuresFull = purchase.Parts.Count > 0 ? Utilities.ConvertPurchasesPartsToPartsTable(_MainWindow, purchase.Parts) : new List<PartsTableExt>();

				// Sort key: items with a thumbnail (-9000) come first, items without one (-1)
				// next, and any part numbered "SURCHARGE" (10000) always last. OrderBy is stable,
				// so ties keep their incoming order.
				var FullSort = PartStructuresFull.OrderBy(lineitem => lineitem.PartNumber.ToUpper() == "SURCHARGE" ? 10000 : lineitem.Thumbnail != "" ? -9000 : -1);

				PartStructuresFull = FullSort.ToList();

				//Here stop.  If there are no structures and it will fit on 1 page, just do that.
				//If we have parts only and we can fit parts on one page, we need to do the below splitting anyway to determine
				//where the subitems will go if parts will fit.
				if (dataList.Count == 0 && (purchase.Parts.Count > 0 | purchase.BackorderItems.Count > 0) && RunningStructureSlots <= CurrentSlots)
				{
					var PartsDesignTabInfo = new DesignTabInformation()
					{
						ProductType = "Parts",
						Parts = PartStructuresFull
					};

					var PartsDesignTabInformation = new List<DesignTabInformation>()
					{
						PartsDesignTabInfo
					};

					var BOPartsDesignTabInfo = new DesignTabInformation()
					{
						ProductType = "Parts",
						Parts = PartStructures
					};

					var BOPartsDesignTabInformation = new List<DesignTabInformation>()
					{
						BOPartsDesignTabInfo
					};

					// Union drops duplicates by reference equality; each DesignTabInformation here
					// is a distinct instance, so all three sources survive.
					var FullSet = dataList.Union(PartsDesignTabInformation).Union(BOPartsDesignTabInformation).ToList();

					pages.Add(CreateLegacyAdditionalSCPage(document, purchase, CurrentPage, 2, FullSet, 100));
				}
				else
				{
					//Get all parts for purchasedetail record and insert each variant
					//into it's own page.
					/*Each page inserted will have the variant
					plus any parts that may pertain to it.*/

					//Break parts up into chunks of 4s per page.
					//Check to see if adding more parts would go over.
					//Hop to the next page if it would.
					//And repeat.

					Dictionary<string, List<PartsTableExt>> ParentIDParts = new Dictionary<string, List<PartsTableExt>>();
					var OrderedParts = PartStructuresFull.OrderBy(lineitem => lineitem.PartNumber.ToUpper() == "SURCHARGE" ? 10000 : lineitem.Thumbnail != "" ? -9000 : -1);
					// Union also drops any PartsTableExt object that appears in both lists, so a
					// shared instance is placed only once.
					var PartsToPlace = OrderedParts.ToList().Union(PartStructures).ToList();

					foreach (var part in PartsToPlace)
					{
						// Parts are grouped by ParentID so that all parts of one parent land on
						// the same page. Insertion order follows PartsToPlace, keeping the
						// thumbnail/surcharge ordering within each group.
						if (!ParentIDParts.ContainsKey(part.ParentID))
						{
							ParentIDParts.Add(part.ParentID, new List<PartsTableExt> { part });
						}
						else
						{
							ParentIDParts[part.ParentID].Add(part);
						}
					}

					//insert into parent list with diff name.
					/*First we need to split the parts up.*/
					/*PurchasesParts does NOT have consistient formatting.
					 ProdTypeID is odd.  There doesn't appear to be a way
					to determine what a record should belong to.
					Some records will have: Parts for ProdTypeID and a
					complex structures ID for ParentID, or an thumbnail with parent ID.

					We need to possibly use the thumbnail as a deciding factor to figure out what SC it belongs to...
					Ugh seriously?*/
					var ToInsert = new List<DesignTabInformation>();

					foreach (var part in ParentIDParts)
					{
						var TempLineitem = new DesignTabInformation()
						{
							ProductType = "Parts",
							Parts = part.Value,
							Tag = part.Key.ToString()
						};

						ToInsert.Add(TempLineitem);
					}

					var AllItems = dataList.Union(ToInsert).ToList();

					// ID is the 1-based key of the page being filled; the printed number is ID +
					// 1, because detail pages follow page 1.
					int ID = 1;

					int TempCounter = 0;
					double CurrentSlotCount = _SlotsPerPage * 4;
					var Pages = new Dictionary<int, List<DesignTabInformation>>();
					var CurrentSCSlotList = new List<DesignTabInformation>();

					// Counter counts down as structures are placed; reaching 0 closes the page of
					// the last structure even if slots remain.
					int Counter = AllItems.Count;

					//Iterate over the list of SC purchase detail records and place them accordingly.
					int ItemCounter = -1;
					foreach (var item in AllItems)
					{
						ItemCounter++;
						//If not a part...
						if (item.ProductType.ToUpper() != "PARTS")
						{
							// A structure that does not fit is neither placed nor carried to a new
							// page; only the HasSpace branch adds it.
							double TempItemCost = 4;
							bool HasSpace = ((CurrentSlotCount - TempItemCost) >= 0);

							if (HasSpace)
							{
								CurrentSCSlotList.Add(item);
								CurrentSlotCount -= TempItemCost;
								Counter--;

								// An exactly full page is closed at once, so the next item starts
								// on a fresh page with full capacity.
								if (CurrentSlotCount == 0)
								{
									Pages.Add(ID, CurrentSCSlotList);
									CurrentSCSlotList = new List<DesignTabInformation>();
									CurrentSlotCount = _SlotsPerPage * 4;
									ID++;
								}
								else if (Counter == 0 && CurrentSlotCount > 0)
								{
									//We ran out of structures and are at the end of the list so we should reset and close off.
									Pages.Add(ID, CurrentSCSlotList);
									CurrentSCSlotList = new List<DesignTabInformation>();
									CurrentSlotCount = _SlotsPerPage * 4;
									ID++;
								}
							}
						}

						//If it is a part
						else if (item.ProductType.ToUpper() == "PARTS")
						{
							// Full cost of the whole parent group, used to decide whether the
							// group fits on the current page.
							int TotalSCParentCost = GetFullSlotCostForPart(item);
							double SlotTest = CurrentSlotCount - TotalSCParentCost;

							//If we can fit the full cost of the part...
							if (SlotTest >= 0)
							{
								CurrentSlotCount -= TotalSCParentCost;
								CurrentSCSlotList.Add(item);

								//Check for the next part...
								var NextPart = TempCounter < ToInsert.Count - 1 ? GetSlotCostForPart(ToInsert[TempCounter + 1]) : 0;

								//If we have no space remaining, we need to create a new page.
								if (CurrentSlotCount == 0)
								{
									Pages.Add(ID, CurrentSCSlotList);
									CurrentSCSlotList = new List<DesignTabInformation>();
									CurrentSlotCount = _SlotsPerPage * 4;
									ID++;
								}
								else
								{
									bool SpaceLeft = CurrentSlotCount > 0;
									// Compares against purchase.Parts.Count, not ToInsert.Count,
									// so this test depends on the raw part count rather than the
									// number of groups.
									bool IsLastPart = TempCounter == purchase.Parts.Count - 1;
									bool NextPartFits = (CurrentSlotCount - NextPart) > 0;

									//If we are at the end of the part collection, or the next part will go over, create a new page.
									if ((SpaceLeft && !IsLastPart && !NextPartFits) | IsLastPart)
									{
										Pages.Add(ID, CurrentSCSlotList);
										CurrentSCSlotList = new List<DesignTabInformation>();
										CurrentSlotCount = _SlotsPerPage * 4;
										ID++;
									}
								}
							}
							//Can't fit full part into this page...
							else if (SlotTest < 0)
							{
								//Add page
								Pages.Add(ID, CurrentSCSlotList);

								//Reset Variables...
								CurrentSCSlotList = new List<DesignTabInformation>();
								// After closing the full page, the group is retried against a
								// fresh, empty page.
								CurrentSlotCount = _SlotsPerPage * 4;


								//increment the page count to properly reflect the new page.
								ID++;

								//Then see if the part fits in the full size of the next page, add it.
								if ((CurrentSlotCount - TotalSCParentCost) > 0)
								{
									CurrentSCSlotList.Add(item);
									CurrentSlotCount -= TotalSCParentCost;

									//Check for if this is the last part to potentially reset and create a new page.

									if (TempCounter == ToInsert.Count - 1)
									{
										Pages.Add(ID, CurrentSCSlotList);
										CurrentSCSlotList = new List<DesignTabInformation>();
										CurrentSlotCount = _SlotsPerPage * 4;
										ID++;
									}
								}
								//Otherwise, we are done with this.
								else
								{
									// A group larger than a whole page is placed alone and the
									// page closed. Its content is drawn past the slot budget
									// rather than split.
									CurrentSCSlotList.Add(item);
									//by putting it into PDF gen we don't force a new page with lineitem addition.  Depend on Slot count and last item.

									//Means the part is REALLY big, so just drop it in ot the page anyway, and reset...

									Pages.Add(ID, CurrentSCSlotList);
									CurrentSCSlotList = new List<DesignTabInformation>();
									CurrentSlotCount = _SlotsPerPage * 4;
									ID++;
								}
							}
							else if (SlotTest == 0)
							{
								Pages.Add(ID, CurrentSCSlotList);
								CurrentSCSlotList = new List<DesignTabInformation>();
								CurrentSlotCount = _SlotsPerPage * 4;
								ID++;
							}

							TempCounter++;
						}
					}

					foreach (var page in Pages)
					{
						// Page numbers are offset by one for the leading page. Example: 3 detail
						// pages print as 2/4, 3/4 and 4/4.
						pages.Add(CreateLegacyAdditionalSCPage(document, purchase, page.Key + 1, Pages.Count + 1, page.Value, 100));
					}
				}
			}
			catch (Exception Exc)
			{
				// Errors are only logged, so a partial page list can be returned and the PDF still
				// builds.
				Console.WriteLine(Exc.Message);
				if (PDU.Instance.DebugBeep) Console.Beep(900, 40);
			}

			//output the list of pages that were created.
			return pages;
		}

		private PartsTableExt ConvertPartsDetailToPart(PurchasesPartsDetailExt subpart)
		{
			try
			{
				return new PartsTableExt()
				{
					ID = subpart.ID,
					PartNumber = subpart.PartNumber,
					Description = subpart.Description,
					Qty = subpart.Qty,
					Color = subpart.Color,
					Material = subpart.Material,
				};
			}
			catch (Exception Exc)
			{
				Console.WriteLine(Exc.Message);
				// On a failed conversion an empty part is returned instead of throwing, so callers
				// always get an object.
				return new PartsTableExt();
			}
		}

		private static void AddPartToQuad(int QuadPosition, PartsTableExt part, Dictionary<int, List<PartsTableExt>> PartsQuadDictionary)
		{
			if (PartsQuadDictionary.ContainsKey(QuadPosition))
			{
				// Each quad holds at most 4 parts; a fifth part for the same position is silently
				// dropped.
				if (PartsQuadDictionary[QuadPosition].Count < 4) PartsQuadDictionary[QuadPosition].Add(part);
			}
			else
			{
				PartsQuadDictionary.Add(QuadPosition, new List<PartsTableExt> { part });
			}
		}

		private static PdfPage CreateLegacyAdditionalSCPage(PdfDocument document, PurchasesExt purchase, double CurrentPage, double TotalPages, List<DesignTabInformation> data, int Y)
		{
			// The page is added to the document before drawing, so it exists even if drawing later
			// fails.
			PdfPage page = document.AddPage();

			try
			{
				XGraphics gfx = XGraphics.FromPdfPage(page);
				XTextFormatter tf = new XTextFormatter(gfx);

				double halveWidth = 360;

				XImage LogoimgTwo = XImage.FromFile(_LogoPath);
				// Converts pixels to points at 72 per inch. Height also uses the horizontal
				// resolution, so the aspect ratio is kept only for square-DPI images. Example: 300
				// px at 150 dpi gives 144 pt.
				double logoWidthTwo = LogoimgTwo.PixelWidth * 72 / LogoimgTwo.HorizontalResolution;
				double logoHeightTwo = LogoimgTwo.PixelHeight * 72 / LogoimgTwo.HorizontalResolution;

				gfx.DrawImage(LogoimgTwo, 10, 10, logoWidthTwo, logoHeightTwo);

				// The title is picked in order: Goodwill, Warranty Claim, then a "[B/O]" project
				// number for Backorder, otherwise Submittal. Each title's x offset is tuned to its
				// text length.
				if (purchase.GoodwillWarranty.ToUpper() == "GOODWILL")
				{
					XRect goodwillrect = new XRect(halveWidth + 42 + 120, 10, 241, _TitleFont18.Size + 3);
					gfx.DrawRectangle(_FieldBackColor, goodwillrect);

					tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
					tf.DrawString("Goodwill", _TitleFont18, XBrushes.Black, goodwillrect, XStringFormats.TopLeft);
				}
				else if (purchase.GoodwillWarranty.ToUpper() == "WARRANTY CLAIM")
				{
					XRect goodwillrect = new XRect(halveWidth + 42 + 64, 10, 241, _TitleFont18.Size + 3);
					gfx.DrawRectangle(_FieldBackColor, goodwillrect);

					tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
					tf.DrawString("Warranty Claim", _TitleFont18, XBrushes.Black, goodwillrect, XStringFormats.TopLeft);
				}
				else
				{
					if (!purchase.ProjectNumber.Contains("[B/O]"))
					{
						XRect yourproposalrect = new XRect(halveWidth + 42, 10, 241, _TitleFont18.Size + 3);
						gfx.DrawRectangle(_FieldBackColor, yourproposalrect);

						tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
						tf.DrawString("Submittal Confirmation", _TitleFont18, XBrushes.Black, yourproposalrect, XStringFormats.TopLeft);
					}
					else
					{
						XRect backorderrect = new XRect(halveWidth + 35, 10, 241, _TitleFont18.Size + 3);
						gfx.DrawRectangle(_FieldBackColor, backorderrect);

						tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
						tf.DrawString("Backorder Confirmation", _TitleFont18, XBrushes.Black, backorderrect, XStringFormats.TopLeft);
					}
				}

				double projNameY = 60;
				XRect projectNamerect = new XRect(10, projNameY, 590, _HeadingFont16.Size + 3);
				gfx.DrawRectangle(_FieldBackColor, projectNamerect);

				tf.Alignment = PdfSharp.Drawing.Layout.XParagraphAlignment.Left;
				tf.DrawString(purchase.ProjectName, _HeadingFont16, XBrushes.Black, projectNamerect, XStringFormats.TopLeft);

				gfx.DrawLine(_BreakLineColor, 10, projNameY + 30, 600, projNameY + 30);
				bool SCPartsHeaderOn = false;
				bool isBackorder = purchase.ProjectNumber.Contains("[B/O]");
				int CurrentPartRow = 20;
				int TotalLineItemsCount = 0;

				foreach (var SC in data)
				{
					if (SC.ProductType != "Parts")
					{
						CreateLegacySCOutputLineItem(SC, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor, isBackorder, purchase);
						// A structure row always takes 92 points; Y is not checked against the
						// page height.
						Y += 92;
						TotalLineItemsCount++;
					}
					else if (SC.ProductType == "Parts")
					{
						var ordered = SC.Parts.OrderBy(part => part.Thumbnail);

						// The parts column header is drawn once per page, before the first
						// non-empty parts group.
						if (!SCPartsHeaderOn && ordered.Count() > 0)
						{
							CreateSCOutputPartHeader(gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor, isBackorder);
							Y += CurrentPartRow;
							SCPartsHeaderOn = true;
						}

						foreach (var part in ordered)
						{
							// "---" marks no thumbnail. It is normalized to empty so the row
							// height below is 23 instead of 92.
							if (part.Thumbnail == "---") part.Thumbnail = string.Empty;

							CreateSCOutputPartItem(part, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor, isBackorder);

							if (part.Thumbnail == string.Empty || part.Thumbnail == "---") Y += 23;
							else Y += 92;

							foreach (var subitem in part.SubItemsExt)
							{
								CreateSCOutputSubPartItem(subitem, gfx, tf, 0, Y, _FieldBackColor, _ContentBackColor, isBackorder);
								Y += 23;
							}
						}

						TotalLineItemsCount++;
					}
				}

				XRect footerPageRect = page.MediaBox.ToXRect();
				// Pulls the footer rectangle 10 points in from the top and bottom edges, so the
				// bottom-aligned text sits just above the page edge.
				footerPageRect.Inflate(0, -10);
				XFont font = new XFont("Verdana", 10, XFontStyleEx.Regular);
				XStringFormat format = new XStringFormat
				{
					Alignment = XStringAlignment.Center,
					LineAlignment = XLineAlignment.Far
				};
				gfx.DrawString(string.Format("{0} - Page {1} of {2}", purchase.ProjectName, CurrentPage, TotalPages), _BodyFont10, XBrushes.Black, footerPageRect, format);
			}
			catch (Exception Exc)
			{
				Console.WriteLine(Exc.Message);
			}

			return page;
		}
	}
}
