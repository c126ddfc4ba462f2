/*
 * Shows the floor area ratio of the whole analysis and of each sector against one goal read from
 * the plug-in settings. The total bar and every sector row call GetRatio with that same goal, so
 * their percentages can be compared directly. InitializeComponents builds the content and sets
 * Width.
 */
using System;

namespace Chameleon.UI.Dalnotra.Sections
{
  public class FsiSection : Section
  {
    private Rhino.UI.LocalizeStringPair m_caption;
    public override Rhino.UI.LocalizeStringPair Caption { get { return m_caption; } }

    public FsiSection()
    {
      m_caption = new Rhino.UI.LocalizeStringPair("FAR", "Floor Area Ratio");
    }

    private static double GetRatio(DataObjects.AreaCalculations sector, double fsiGoal)
    {
      // Divides the floor space index by the goal, so an index of 1.2 against a goal of 0.8 gives
      // 1.5. A zero goal gives 0 when the index is also 0, and 1 (a full bar, 100%) for any other
      // index.
      return fsiGoal != 0 ? (sector.SectorFloorSpaceIndex / fsiGoal) : (sector.SectorFloorSpaceIndex == 0 ? 0 : 1);
    }


    public static Eto.Forms.StackLayout GetTotalBar(int width, DataObjects.AreaCalculations totalData, ChameleonPlugIn plugIn, bool isSum = false)
    {
      double fsiGoal = plugIn.ChameleonSettingsHandler.TotalFloorSpaceIndexGoal;
      // The goal is written with plain ToString, while the index goes through ToNumberString.
      return ChameleonRhino.UI.UIHelpers.GetTotalBarLayout("Floor Area Ratio", width, GetRatio(totalData, fsiGoal), Extensions.Utils.ToNumberString(totalData.SectorFloorSpaceIndex), fsiGoal.ToString(), Extensions.ChamiGraphics.FloorSpaceIndex, isSum, false);
    }

    public void InitializeComponents(DataObjects.AnalyzerResults analyzerResults, ChameleonPlugIn plugIn, int panelWidth)
    {
      double fsiGoal = plugIn.ChameleonSettingsHandler.TotalFloorSpaceIndexGoal;
      // Keeps a 20-pixel margin and never goes below 1, so the bar widths stay positive.
      int width = Math.Max(panelWidth - 20, 1);
      Eto.Forms.StackLayout content = GetTotalBar(width, analyzerResults.TotalResults.SectorResult, plugIn, false);
      content.SuspendLayout();
      foreach (var sectorResults in analyzerResults.SectorResults)
      {
        var data = sectorResults.SectorResult;

        double ratio = GetRatio(data, fsiGoal);
        // The ratio is clamped to 1 only for the bar length. The percentage label keeps the
        // unclamped value, so exceeding the goal shows above 100%.
        content.Items.Add(Extensions.ChamiGraphics.GetSingleBar((int)(Math.Min(1d, ratio) * width), Extensions.ChamiGraphics.FloorSpaceIndex,
          new Eto.Forms.StackLayout
          {
            Orientation = Eto.Forms.Orientation.Horizontal,
            Spacing = 5,
            Items =
          {
            new Eto.Forms.Label{Text=sectorResults.SectorName },
            null, // Spacer
            new Eto.Forms.Label{Text=Extensions.Utils.ToNumberString(data.SectorFloorSpaceIndex) },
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
