/*
 * Builds a car parking panel made of a summary bar for the whole analysis, followed by one bar per
 * sector, each comparing the parking count with the number of places required. GetRatio supplies
 * the ratio for the total bar and for every sector row, so lengths and percentages come from the
 * same rounded figures. InitializeComponents creates Content and sets Width, so it must run before
 * the section shows anything.
 */
using System;

namespace Chameleon.UI.Dalnotra.Sections
{
  public class ParkingSection : Section
  {
    private Rhino.UI.LocalizeStringPair m_caption;
    public override Rhino.UI.LocalizeStringPair Caption { get { return m_caption; } }

    public ParkingSection()
    {
      m_caption = new Rhino.UI.LocalizeStringPair("SectorParkingLots", "Car Parking Places");
    }

    /// <summary>
    /// Count and requirement are rounded before dividing, so the percentage agrees with the whole
    /// numbers shown. Example: 19.5 of 40.2 becomes 20 / 40, or 50%. A requirement that rounds to 0
    /// gives 0.
    /// </summary>
    private static double GetRatio(DataObjects.AreaCalculations sector)
    {
      return Math.Round(sector.SectorParkingsNeeded) == 0 ? 0 : Math.Round(sector.SectorParkingsCount) / Math.Round(sector.SectorParkingsNeeded);
    }

    public static Eto.Forms.StackLayout GetTotalBar(int width, DataObjects.AreaCalculations totalData, bool isSum = false)
    {
      // The goal text and the count / needed label both use rounded whole numbers, in line with
      // the rounding in GetRatio.
      string goalString = Extensions.Utils.ToRoundedNumberString(totalData.SectorParkingsNeeded);
      string valueString = string.Format("{0} / {1}", Extensions.Utils.ToRoundedNumberString(totalData.SectorParkingsCount), Extensions.Utils.ToRoundedNumberString(totalData.SectorParkingsNeeded));
      return ChameleonRhino.UI.UIHelpers.GetTotalBarLayout("Car Parking Places", width, GetRatio(totalData), valueString, goalString, Extensions.ChamiGraphics.Parkings, isSum, true);
    }

    public void InitializeComponents(DataObjects.AnalyzerResults analyzerResults, int panelWidth)
    {

      // Leaves a 20-pixel margin and never goes below 1, so even a zero panel width gives a usable
      // bar width.
      int width = Math.Max(panelWidth - 20, 1);
      Eto.Forms.StackLayout content = GetTotalBar(width, analyzerResults.TotalResults.SectorResult, false);
      // Layout stays suspended while the sector rows are appended, and the ResumeLayout call after
      // the loop pairs with it.
      content.SuspendLayout();
      foreach (var sectorResults in analyzerResults.SectorResults)
      {
        var data = sectorResults.SectorResult;

        double ratio = GetRatio(data);
        // Only the bar length is capped at full width. A sector with 50 places of 40 needed draws
        // a full bar, while its label reads 125%.
        content.Items.Add(Extensions.ChamiGraphics.GetSingleBar((int)(Math.Min(1d, ratio) * width), Extensions.ChamiGraphics.Parkings,
          new Eto.Forms.StackLayout
          {
            Orientation = Eto.Forms.Orientation.Horizontal,
            Spacing = 5,
            Items =
          {
            new Eto.Forms.Label{Text=sectorResults.SectorName },
            null, // Spacer
            new Eto.Forms.Label{Text=string.Format("{0} / {1}", Extensions.Utils.ToRoundedNumberString(data.SectorParkingsCount), Extensions.Utils.ToRoundedNumberString(data.SectorParkingsNeeded)) },
            new Eto.Forms.Label{ Text=string.Format("( {0}% )", Extensions.Utils.ToNumberString(ratio*100)),Font=new Eto.Drawing.Font(Eto.Drawing.FontFamilies.Sans,8,Eto.Drawing.FontStyle.Italic)}
          }
          }));
      }
      content.ResumeLayout();
      this.Content = content;
      Width = width;
    }
  }
}
