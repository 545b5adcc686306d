/*
 * Draws one design's line item onto a PDF page with PdfSharp: an optional thumbnail, then three
 * columns of label and value boxes, then a separator line. The left column holds structure number,
 * age range, post material and quantity. The center column holds product type, mounting, use zone
 * and discount, and the right column holds retail and distributor prices. The promo code and
 * discount are looked up from purchase detail records through GALMELIN_Operations and written back
 * into the DesignTabInformation (PromoCode, Discount), and the price math later reads those
 * values. Layout depends on the class's shared static fonts and widths (_LabelWidth, _FieldWidth,
 * _BodyFont10, _BodyFontBold10).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using GraphicsHelper;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
  /// <summary>
  /// PDF Document
  /// </summary>
  public partial class PDFFunctions
  {

    #region PDF Document Generation

    /// <summary>
    /// function to render a piece of design on the spec sheet/markings
    /// </summary>
    /// <param name="dt">design to render</param>
    /// <param name="gfx">canvas to draw on</param>
    /// <param name="tf">rendering object</param>
    /// <param name="DX">desired x position</param>
    /// <param name="DY">desired y position</param>
    /// <param name="FieldBackColor">color for the field label background</param>
    /// <param name="ContentBackColor">color for the content background</param>
    /// <param name="backorder">backorder yes/no boolean</param>
    /// <param name="purchase">purchase the design belongs to</param>
    private static void CreateLegacySCOutputLineItem(DesignTabInformation dt, XGraphics gfx, XTextFormatter tf, double DX, double DY, XBrush FieldBackColor, XBrush ContentBackColor, bool backorder, PurchasesExt purchase)
    {
      // Any exception is caught below and only its message is printed, so a failure partway leaves
      // a partly drawn row on the page.
      try
      {
        // ImageXOffset is also passed as the drawn thumbnail width and ImageWidth as its height,
        // so these two values fix both the image size and where the columns begin.
        double ImageXOffset = 112.76573694817868;
        double ImageWidth = 62.75875825719036;

        // The left column starts 20 points past the thumbnail area.
        double StartX = DX + ImageXOffset + 20;
        // The center column starts after one label and field pair plus a 30 point gap.
        double X2 = DX + ImageXOffset + _LabelWidth + _FieldWidth + 30;
        // X3 adds DX to X2, which already contains DX; with DX = 0 this is X2 + _LabelWidth +
        // _FieldWidth + 10.
        double X3 = DX + X2 + _LabelWidth + _FieldWidth + 10;

        //Only attempt to draw the image if we have one
        if (dt.ThumbnailByteArray != null && dt.ThumbnailByteArray.Count() > 0)
        {
          // Thumbnail bytes are decoded to a BitmapSource and then converted to an XImage for
          // PdfSharp.
          BitmapSource bmpsrc = Imaging.LoadImage(dt.ThumbnailByteArray);

          //draw image object
          //----------------------------------------------------------------------------
          XImage xi = XImageFromBitmapSource(bmpsrc);
          // The white backing box is 4 points wider and 11 taller than the image and is drawn
          // first so the image lands on top of it.
          XRect imgrect = new XRect(DX + 10, DY, ImageXOffset + 4, ImageWidth + 11);
          gfx.DrawRectangle(XBrushes.White, imgrect);
          // The image x position is the fixed value 12, not derived from DX; the y offset of 6
          // places it inside the backing box.
          gfx.DrawImage(xi, 12, DY + 6, ImageXOffset, ImageWidth);
        }

        //Fields on the left
        //---------------------------------------------------------------------------

        XRect XR = new XRect(StartX, DY, _LabelWidth, _BodyFont10.Size + 3);
        // Every field follows the same pattern: a FieldBackColor box for the label, then a
        // ContentBackColor box 5 points to its right for the value, each one font size plus 3
        // points tall, with rows stepping down by 15.
        gfx.DrawRectangle(FieldBackColor, XR);
        // Alignment is state on the shared XTextFormatter, so it is set again before each
        // DrawString.
        tf.Alignment = XParagraphAlignment.Left;
        tf.DrawString("Structure #", _BodyFontBold10, XBrushes.Black, XR, XStringFormats.TopLeft);

        XRect XR2 = new XRect(StartX + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(ContentBackColor, XR2);
        tf.Alignment = XParagraphAlignment.Left;
        tf.DrawString(dt.StructureNumber, _BodyFont10, XBrushes.Black, XR2, XStringFormats.TopLeft);

        // This comparison is case sensitive, while the STRUCTURE check below upper-cases first;
        // age range and post material rows appear only for types other than exactly
        // "Site_Furnishings".
        if (dt.ProductType != "Site_Furnishings")
        {
          XRect XG = new XRect(StartX, DY + 15, _LabelWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(FieldBackColor, XG);
          tf.Alignment = XParagraphAlignment.Left;
          tf.DrawString("Age Range", _BodyFontBold10, XBrushes.Black, XG, XStringFormats.TopLeft);

          XRect XH = new XRect(StartX + _LabelWidth + 5, DY + 15, _FieldWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(ContentBackColor, XH);
          tf.Alignment = XParagraphAlignment.Left;
          string ageRange = StringUtilities.ConvertEnumAgeRangeToFriendly(dt.AgeRange);
          tf.DrawString(ageRange, _BodyFont10, XBrushes.Black, XH, XStringFormats.TopLeft);

          if (dt.ProductType.ToUpper() == "STRUCTURE")
          {
            XRect XI = new XRect(StartX, DY + 30, _LabelWidth, _BodyFont10.Size + 3);
            gfx.DrawRectangle(FieldBackColor, XI);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Post Material", _BodyFontBold10, XBrushes.Black, XI, XStringFormats.TopLeft);

            XRect XJ = new XRect(StartX + _LabelWidth + 5, DY + 30, _FieldWidth, _BodyFont10.Size + 3);
            gfx.DrawRectangle(ContentBackColor, XJ);
            tf.Alignment = XParagraphAlignment.Left;
            string postMat = "Steel";

            // An empty PostMaterial is shown as "Steel"; the earlier assignment is always
            // overwritten here.
            postMat = (dt.PostMaterial == string.Empty) ? "Steel" : dt.PostMaterial;
            tf.DrawString(postMat, _BodyFont10, XBrushes.Black, XJ, XStringFormats.TopLeft);
          }
        }

        // The quantity row at DY + 60 is drawn for every type except exactly "Structure".
        if (dt.ProductType != "Structure")
        {
          XRect XK = new XRect(StartX, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(FieldBackColor, XK);
          tf.Alignment = XParagraphAlignment.Left;
          tf.DrawString("Qty", _BodyFontBold10, XBrushes.Black, XK, XStringFormats.TopLeft);

          XRect XL = new XRect(StartX + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(ContentBackColor, XL);
          tf.Alignment = XParagraphAlignment.Left;
          tf.DrawString(dt.Qty, _BodyFont10, XBrushes.Black, XL, XStringFormats.TopLeft);
        }

        //Fields in the center
        //---------------------------------------------------------------------------

        XRect T3_XR = new XRect(X2, DY, _LabelWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(FieldBackColor, T3_XR);
        tf.Alignment = XParagraphAlignment.Left;
        tf.DrawString("Product Type", _BodyFontBold10, XBrushes.Black, T3_XR, XStringFormats.TopLeft);

        var T3_XR2 = new XRect(X2 + _LabelWidth + 5, DY, _FieldWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(ContentBackColor, T3_XR2);
        tf.Alignment = XParagraphAlignment.Left;
        var pType = StringUtilities.ConvertEnumProductTypeToFriendly(dt.ProductType);
        tf.DrawString(pType, _BodyFont10, XBrushes.Black, T3_XR2, XStringFormats.TopLeft);

        if (dt.ProductType != "Site_Furnishings")
        {
          var T3_XRG = new XRect(X2, DY + 15, _LabelWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(FieldBackColor, T3_XRG);
          tf.Alignment = XParagraphAlignment.Left;
          tf.DrawString("Mounting Type", _BodyFontBold10, XBrushes.Black, T3_XRG, XStringFormats.TopLeft);

          var T3_XRH = new XRect(X2 + _LabelWidth + 5, DY + 15, _FieldWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(ContentBackColor, T3_XRH);
          tf.Alignment = XParagraphAlignment.Left;
          var mtype = StringUtilities.ConvertEnumMountingTypeToFriendly(dt.MountingType);
          tf.DrawString(mtype, _BodyFont10, XBrushes.Black, T3_XRH, XStringFormats.TopLeft);

          // Surface mount details take a single box spanning label plus field width at DY + 30,
          // only when MountingType is exactly "Surface_Mount".
          if (dt.MountingType == "Surface_Mount")
          {
            var T3_XR0 = new XRect(X2, DY + 30, _FieldWidth + _LabelWidth + 5, _BodyFont10.Size + 3);
            gfx.DrawRectangle(ContentBackColor, T3_XR0);
            tf.Alignment = XParagraphAlignment.Left;
            var T3_XD = dt.SMInfo;
            tf.DrawString(T3_XD, _BodyFont10, XBrushes.Black, T3_XR0, XStringFormats.TopLeft);
          }

          var T3_XRI = new XRect(X2, DY + 45, _LabelWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(FieldBackColor, T3_XRI);
          tf.Alignment = XParagraphAlignment.Left;
          tf.DrawString("Use Zone", _BodyFontBold10, XBrushes.Black, T3_XRI, XStringFormats.TopLeft);

          var T3_XRJ = new XRect(X2 + _LabelWidth + 5, DY + 45, _FieldWidth, _BodyFont10.Size + 3);
          gfx.DrawRectangle(ContentBackColor, T3_XRJ);
          tf.Alignment = XParagraphAlignment.Left;
          // string.Format turns UseZone into text whatever its type.
          tf.DrawString(string.Format("{0}", dt.UseZone), _BodyFont10, XBrushes.Black, T3_XRJ, XStringFormats.TopLeft);
        }

        //Fields on the right
        //---------------------------------------------------------------------------

        var labelWidth = 108;
        // The right column uses a local label width of 108. Its four background boxes at DY + 0,
        // 15, 45 and 60 are always drawn, even when backorder later suppresses the text that goes
        // in them.
        var XR1 = new XRect(X3 + 0, DY + 0, labelWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(FieldBackColor, XR1);
        tf.Alignment = XParagraphAlignment.Right;

        var XR2_2 = new XRect(X3, DY + 15, labelWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(FieldBackColor, XR2_2);
        tf.Alignment = XParagraphAlignment.Right;

        var XR3_3 = new XRect(X3, DY + 45, labelWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(FieldBackColor, XR3_3);
        tf.Alignment = XParagraphAlignment.Right;

        var XR4_3 = new XRect(X3, DY + 60, labelWidth, _BodyFont10.Size + 3);
        gfx.DrawRectangle(FieldBackColor, XR4_3);
        tf.Alignment = XParagraphAlignment.Right;

        // These receive the adjusted undiscounted and discounted structure prices in the Structure
        // branch and stay 0 otherwise.
        var tXR = 0.0;
        var tXR2 = 0.0;

        if (dt.ProductType == "Structure")
        {
          //Inside here is the discount information and RetailPrice and Discounted total
          string xPromoCode = string.Empty;
          string Discount = string.Empty;

          // The promo lookup is keyed by structure number and purchase id against the
          // PurchasesDetail source.
          var promoText = GALMELIN_Operations.GetPromoCodeFromDetailByPurchaseID("PurchasesDetail", dt.StructureNumber, dt.PurchaseID);
          // The lookup is repeated, with a ThreadDelay pause between tries, until it returns a
          // non-null value; an empty string means no promo.
          while (promoText == null) //Agood sanity check
          {
            Utilities.ThreadDelay();
            promoText = GALMELIN_Operations.GetPromoCodeFromDetailByPurchaseID("PurchasesDetail", dt.StructureNumber, dt.PurchaseID);
          }

          // Promo text is expected as "code|discount"; for example "SPRING|15%" gives PromoCode
          // "SPRING" and Discount 15. Only the first two pieces are read.
          if (promoText != string.Empty && promoText.Contains("|"))
          {
            var sTemp = promoText.Split('|').ToList();
            xPromoCode = sTemp[0].Trim();
            Discount = sTemp[1].Trim();

            dt.PromoCode = xPromoCode;
            dt.Discount = Convert.ToDouble(Discount.Replace("%", ""));
          }

          #region Calculate Discount

          // The default of 30 is scaled by the distributor's DiscountAdjustment. When a
          // distributor is set, it is replaced by the mean of the per-part discounts; for example,
          // parts at 20 and 30 give 25.
          double TotalDiscount = 0.00;
          double Discount1 = 30.00 * _Distributor.DiscountAdjustment;
          var list = new List<double>();

          if (_Distributor != null)
          {
            if (dt.ComponentsDictionary.Count > 0)
            {
              foreach (var item in dt.ComponentsDictionary)
              {
                double Discount2 = GetDiscountForPart(item.Value.PartNumber, item.Value.Family, dt, _Distributor);

                list.Add(Discount2);
                TotalDiscount = TotalDiscount + Discount2;
              }
            }
            // The average is rounded to two decimals before it becomes a percentage.
            Discount1 = Math.Round((TotalDiscount / list.Count), 2);
          }
          #endregion

          // Converts the percentage to a fraction, so 25 becomes 0.25.
          var discountFactor = Discount1 / 100.00;

          // A non-empty PromoCode on the design, whether set by this lookup or already present,
          // overrides the averaged part discount.
          if (dt.PromoCode != string.Empty)
          {
            discountFactor = (dt.Discount / 100.00);
          }

          // The base price is the design's current price scaled by the distributor's
          // PriceAdjustment.
          var p = dt.CurrentPriceValue * _Distributor.PriceAdjustment;
          var tA = p;
          // With p = 1000 and discountFactor = 0.25, tB = 750. A factor of exactly 1 (100%) keeps tB
          // equal to the undiscounted price, and the text becomes "---".
          var tB = discountFactor != 1 ? (p) - (p * (discountFactor)) : tA;
          // tC is the discounted price as currency text, or "---" at a 100% discount.
          var tC = discountFactor != 1 ? StringUtilities.ConvertToCurrencyText(tB) : "---";
          tXR = tA;
          tXR2 = tB;

          //If we arent displaying backorder info
          if (!backorder)
          {
            // The discount row sits in the center column at DY + 60 and is skipped when backorder
            // info is shown.
            var T3_L1 = new XRect(X2, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
            gfx.DrawRectangle(FieldBackColor, T3_L1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Discount", _BodyFontBold10, XBrushes.Black, T3_L1, XStringFormats.TopLeft);

            var T3_L2 = new XRect(X2 + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
            gfx.DrawRectangle(ContentBackColor, T3_L2);
            tf.Alignment = XParagraphAlignment.Left;

            // With a promo, the raw discount text from the lookup, such as "15%", is printed as
            // is.
            if (xPromoCode != string.Empty && Discount != string.Empty)
            {
              var T3_L2_1 = string.Format("{0}", Discount);
              tf.DrawString(T3_L2_1, _BodyFont10, XBrushes.Black, T3_L2, XStringFormats.TopLeft);
            }
            else
            {
              // Without a promo, the factor is printed back as a percentage and stored in
              // dt.Discount, so the distributor price below uses the same figure.
              var T3_L2_1 = string.Format("{0}%", discountFactor * 100);
              dt.Discount = discountFactor * 100;
              tf.DrawString(T3_L2_1, _BodyFont10, XBrushes.Black, T3_L2, XStringFormats.TopLeft);
            }
          }

        }
        else if (
          (dt.ProductType == "Freestanding" || dt.ProductType == "Swings" || dt.ProductType == "Fitness_Equipment") ||
          dt.ProductType == "Site_Furnishings")
        {
          // tXo is fixed to true, so the promo lookup always runs for these product types.
          bool tXo = true;
          if (tXo)
          {
            string xPromoCode = string.Empty;
            string Discount = string.Empty;

            var promoText = GALMELIN_Operations.GetPromoCodeFromDetailByPurchaseID("PurchasesDetail", dt.StructureNumber, dt.PurchaseID);
            while (promoText == null) //Agood sanity check
            {
              Utilities.ThreadDelay();
              promoText = GALMELIN_Operations.GetPromoCodeFromDetailByPurchaseID("PurchasesDetail", dt.StructureNumber, dt.PurchaseID);
            }

            if (promoText != string.Empty && promoText.Contains("|"))
            {
              var sTemp = promoText.Split('|').ToList();
              xPromoCode = sTemp[0].Trim();
              Discount = sTemp[1].Trim();

              dt.PromoCode = xPromoCode;
              dt.Discount = Convert.ToDouble(Discount.Replace("%", ""));
            }
          }

          //If we arent displaying backorder info
          if (!backorder)
          {
            // This is the same discount row layout as the Structure branch, but it prints
            // dt.Discount directly.
            var T3_L1 = new XRect(X2, DY + 60, _LabelWidth, _BodyFont10.Size + 3);
            gfx.DrawRectangle(FieldBackColor, T3_L1);
            tf.Alignment = XParagraphAlignment.Left;
            tf.DrawString("Discount", _BodyFontBold10, XBrushes.Black, T3_L1, XStringFormats.TopLeft);

            var T3_L2 = new XRect(X2 + _LabelWidth + 5, DY + 60, _FieldWidth, _BodyFont10.Size + 3);
            gfx.DrawRectangle(ContentBackColor, T3_L2);
            tf.Alignment = XParagraphAlignment.Left;

            double Test = 0.0;

            //This is a sanity check for purchases without a discount
            if (dt.Discount == 0.0)
            {
              // The lookup is repeated with a delay until it returns a non-null list, in the same
              // way as the promo lookup.
              var PurchaseDetail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
              while (PurchaseDetail == null) //A good sanity check
              {
                Utilities.ThreadDelay();
                PurchaseDetail = GALMELIN_Operations.GetPurchasesDetails("PurchasesDetail", purchase.PurchaseID, true, true, false, false);
              }

              foreach (PurchasesDetailExt pd in PurchaseDetail)
              {
                if (pd.Description == dt.StructureName)
                {
                  // TryParse leaves Test at 0 when the text is not numeric, so the discount stays
                  // 0 in that case.
                  double.TryParse(pd.Discount.ToString().Replace("%", ""), out Test);
                  dt.Discount = Test;
                  break;
                }
              }
            }

            // The discount is printed as a plain number followed by %, for example "12.5%".
            var T3_L2_1 = string.Format("{0}%", dt.Discount);
            tf.DrawString(T3_L2_1, _BodyFont10, XBrushes.Black, T3_L2, XStringFormats.TopLeft);
          }
        }

        // Pricing text fills the right column boxes drawn earlier, using whatever alignment the
        // formatter was last given.
        if (!backorder)
        {
          #region Retail Pricing And Distributor Pricing
          tf.DrawString("Retail", _BodyFontBold10, XBrushes.Black, XR1, XStringFormats.TopLeft);

          if (dt.ProductType == "Structure")
          {
            // Structure prices use dt.Price, not the adjusted price computed above.
            tf.DrawString(StringUtilities.ConvertToCurrencyText(dt.Price), _BodyFont10, XBrushes.Black, XR2_2, XStringFormats.TopLeft);
            tf.DrawString("Dist. Price", _BodyFontBold10, XBrushes.Black, XR3_3, XStringFormats.TopLeft);
            // Distributor price is Price × (100 − Discount) / 100; for example, 1000 at 25 gives
            // 750.
            tf.DrawString(StringUtilities.ConvertToCurrencyText(dt.Price * ((100.00 - dt.Discount) / 100.00)), _BodyFont10, XBrushes.Black, XR4_3, XStringFormats.TopLeft);
          }
          else
          {
            if (dt.Qty != string.Empty)
            {
              // Non-structures multiply by Qty. Price 200, Qty "3" and Discount 10 give a retail
              // of 600 and a distributor price of 540. A non-numeric Qty throws and ends in the
              // catch block.
              tf.DrawString(StringUtilities.ConvertToCurrencyText(dt.Price * Convert.ToDouble(dt.Qty)), _BodyFont10, XBrushes.Black, XR2_2, XStringFormats.TopLeft);
              tf.DrawString("Dist. Price", _BodyFontBold10, XBrushes.Black, XR3_3, XStringFormats.TopLeft);
              tf.DrawString(StringUtilities.ConvertToCurrencyText((dt.Price) * ((100.00 - dt.Discount) / 100.00) * Convert.ToDouble(dt.Qty)), _BodyFont10, XBrushes.Black, XR4_3, XStringFormats.TopLeft);
            }
            else
            {
              // An empty Qty is priced as a single unit.
              tf.DrawString(StringUtilities.ConvertToCurrencyText(dt.Price), _BodyFont10, XBrushes.Black, XR2_2, XStringFormats.TopLeft);
              tf.DrawString("Dist. Price", _BodyFontBold10, XBrushes.Black, XR3_3, XStringFormats.TopLeft);
              tf.DrawString(StringUtilities.ConvertToCurrencyText(dt.Price * ((100.00 - dt.Discount) / 100.00)), _BodyFont10, XBrushes.Black, XR4_3, XStringFormats.TopLeft);
            }
          }
          #endregion
        }

        // The separator is drawn 83 points below DY from x 10 to 600 and marks the bottom of this
        // row.
        gfx.DrawLine(_BreakLineColor, 10, DY + 83, 600, DY + 83);
      }
      catch (Exception e)
      {
        // Only the message is written; the stack trace and exception type are dropped.
        Console.WriteLine(e.Message);
      }
    }

    #endregion
  }
}
