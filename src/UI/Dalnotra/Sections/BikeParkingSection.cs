/*
 * Builds a bike parking panel made of a summary bar for the whole analysis, followed by one bar
 * per sector, each comparing the bike parking count with the number required. The total bar and
 * every sector row get their ratio from GetRatio, so bar lengths and percentage labels all come
 * from the same rounded figures. InitializeComponents has to run before the section shows
 * anything, because it creates Content and sets Width.
 */
using System;

namespace Chameleon.UI.Dalnotra.Sections
{
  public class BikeParkingSection : Section
  {
    private Rhino.UI.LocalizeStringPair m_caption;
    public override Rhino.UI.LocalizeStringPair Caption { get { return m_caption; } }

    public BikeParkingSection()
    {
      m_caption = new Rhino.UI.LocalizeStringPair("SectorBikeParkings", "Bike Parking Places");
    }

    /// <summary>
    /// Count and requirement are rounded before dividing, so the percentage matches the whole
    /// numbers in the label. Example: 9.6 of 12.4 becomes 10 / 12, about 83%. A requirement that
    /// rounds to 0 gives 0.
    /// </summary>
    private static double GetRatio(DataObjects.AreaCalculations sector)
    {
      return Math.Round(sector.SectorBikeParkingsNeeded) == 0 ? 0 : Math.Round(sector.SectorBikeParkingsCount) / Math.Round(sector.SectorBikeParkingsNeeded);
    }

    public static Eto.Forms.StackLayout GetTotalBar(int width, DataObjects.AreaCalculations totalData, bool isSum = false)
    {
      // Both the goal text and the count / needed label use rounded whole numbers, which matches
      // the rounding done inside GetRatio.
      string goalString = Extensions.Utils.ToRoundedNumberString(totalData.SectorBikeParkingsNeeded);
      string valueString = string.Format("{0} / {1}", Extensions.Utils.ToRoundedNumberString(totalData.SectorBikeParkingsCount), Extensions.Utils.ToRoundedNumberString(totalData.SectorBikeParkingsNeeded));
      return ChameleonRhino.UI.UIHelpers.GetTotalBarLayout("Bike Parking Places", width, GetRatio(totalData), valueString, goalString, Extensions.ChamiGraphics.BikeParkings, isSum, true);
    }

    public void InitializeComponents(DataObjects.AnalyzerResults analyzerResults, int panelWidth)
    {

      // Leaves a 20-pixel margin inside the panel and never drops below 1, so a narrow or zero
      // panel width still gives a positive bar width.
      int width = Math.Max(panelWidth - 20, 1);
      Eto.Forms.StackLayout content = GetTotalBar(width, analyzerResults.TotalResults.SectorResult, false);
      // Layout stays suspended while the sector rows are added, and the ResumeLayout call below
      // has to pair with it.
      content.SuspendLayout();
      foreach (var sectorResults in analyzerResults.SectorResults)
      {
        var data = sectorResults.SectorResult;

        double ratio = GetRatio(data);
        // Only the bar length is capped at full width. A sector with 15 places of 10 needed draws
        // a full bar, while its label still shows 150%.
        content.Items.Add(Extensions.ChamiGraphics.GetSingleBar((int)(Math.Min(1d, ratio) * width), Extensions.ChamiGraphics.BikeParkings,
          new Eto.Forms.StackLayout
          {
            Orientation = Eto.Forms.Orientation.Horizontal,
            Items =
          {
            new Eto.Forms.Label{Text=sectorResults.SectorName },
            null, // Spacer
            new Eto.Forms.Label{Text=string.Format("{0} / {1}", Extensions.Utils.ToRoundedNumberString(data.SectorBikeParkingsCount), Extensions.Utils.ToRoundedNumberString(data.SectorBikeParkingsNeeded)) },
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
