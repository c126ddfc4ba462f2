/*
 * Shows how the area of one sector, or of the whole analysis, is split between uses, as a stack of
 * bars followed by a divider and a total area row. UpdateSection picks the results and then calls
 * one of two builders. InitPerType draws fixed kinds of land use from the summed sector areas.
 * InitPerCategory draws one bar per building category and per other non-tree category, using the
 * layer colours. Every bar goes through AddBar, which sizes it as a share of the sector area.
 */
using System;
using System.Linq;
using Rhino.UI;

namespace Chameleon.UI.Dalnotra.Sections
{
  public class LandUseSection : Section
  {
    private Rhino.UI.LocalizeStringPair m_caption;
    public override Rhino.UI.LocalizeStringPair Caption { get { return m_caption; } }

    public LandUseSection()
    {
      m_caption = new Rhino.UI.LocalizeStringPair("LandUse", "Land Use");
    }

    public void UpdateSection(DataObjects.AnalyzerResults analysis, string sectorId, bool perType, int panelWidth)
    {
      Eto.Forms.StackLayout content = new Eto.Forms.StackLayout { Spacing = 10, Orientation = Eto.Forms.Orientation.Vertical, HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center };
      // A null or empty sectorId selects the total results. Any other id is matched against the
      // string form of each sector's id, and it must be one found in SectorResults, because the
      // result is used directly below.
      DataObjects.PerSectorResults sectorResults = string.IsNullOrEmpty(sectorId) ? analysis.TotalResults : analysis.SectorResults.FirstOrDefault(o => o.SectorId.ToString() == sectorId);

      // Keeps a 20-pixel margin inside the panel and never goes below 1.
      int width = Math.Max(panelWidth - 20, 1);
      if (perType)//show by type
        InitPerType(sectorResults.SectorResult, content, width);
      else//show by category
        InitPerCategory(sectorResults, content, width);

      // The divider and the total area row come after the bars in both modes.
      content.Items.Add(new Rhino.UI.Controls.Divider() { Color = Extensions.ChamiGraphics.DarkGray });
      content.Items.Add(new Eto.Forms.StackLayout
      {
        Orientation = Eto.Forms.Orientation.Horizontal,
        HorizontalContentAlignment = Eto.Forms.HorizontalAlignment.Center,
        Items =
      {
        new Eto.Forms.Label{Text="Total area"},
        null,
        new Eto.Forms.Label{Text=Extensions.Utils.ToAreaString(sectorResults.SectorResult.SectorArea) }
      }
      });

      Content = content;

    }

    private void AddBar(Eto.Forms.StackLayout layout, string name, Eto.Drawing.Color color, double ratio, double value, int width)
    {
      // The bar length is clamped at full width, but the label uses the raw ratio. For example,
      // 250 of a 1000 area gives a ratio of 0.25, which draws a quarter-width bar labelled 25%.
      int barWidth = (int)(Math.Min(1d, ratio) * width);
      Eto.Forms.StackLayout barLabel = new Eto.Forms.StackLayout
      {
        Orientation = Eto.Forms.Orientation.Horizontal,
        Spacing = 3,
        Items =
          {
            new Eto.Forms.Label{Text=name },
            null,
            new Eto.Forms.Label{Text=Extensions.Utils.ToAreaString(value) },
            new Eto.Forms.Label{ Text=string.Format("( {0}% )",Extensions.Utils.ToNumberString(ratio*100)),Font=new Eto.Drawing.Font(Eto.Drawing.FontFamilies.Sans,8,Eto.Drawing.FontStyle.Italic)}
          }
      };
      var bar = Extensions.ChamiGraphics.GetSingleBar(barWidth, color, barLabel);

      layout.Items.Add(bar);
    }

    private void InitPerType(DataObjects.AreaCalculations sectorResults, Eto.Forms.StackLayout layout, int width)
    {
      double totalarea = sectorResults.SectorArea;

      // Kinds whose area is 0 are skipped, so only the uses that are present get a bar. The order
      // of these checks sets the order of the bars.
      if (sectorResults.SectorFootprintArea != 0)
        AddBar(layout, "Buildings", Extensions.ChamiGraphics.Buildings, sectorResults.SectorFootprintArea / totalarea, sectorResults.SectorFootprintArea, width);
      if (sectorResults.SectorParkingsArea != 0)
        AddBar(layout, "Car parking lots", Extensions.ChamiGraphics.Parkings, sectorResults.SectorParkingsArea / totalarea, sectorResults.SectorParkingsArea, width);
      if (sectorResults.SectorBikeParkingsArea != 0)
        AddBar(layout, "Bike parking lots", Extensions.ChamiGraphics.BikeParkings, sectorResults.SectorBikeParkingsArea / totalarea, sectorResults.SectorBikeParkingsArea, width);
      if (sectorResults.SectorGreeneryArea != 0)
        AddBar(layout, "Greenery", Extensions.ChamiGraphics.Greenery, sectorResults.SectorGreeneryArea / totalarea, sectorResults.SectorGreeneryArea, width);
      if (sectorResults.SectorSolarPanelsArea != 0)
        AddBar(layout, "Solar panels", Extensions.ChamiGraphics.SolarPanels, sectorResults.SectorSolarPanelsArea / totalarea, sectorResults.SectorSolarPanelsArea, width);
      if (sectorResults.SectorFarmsArea != 0)
        AddBar(layout, "Farms", Extensions.ChamiGraphics.Farms, sectorResults.SectorFarmsArea / totalarea, sectorResults.SectorFarmsArea, width);
    }

    private void InitPerCategory(DataObjects.PerSectorResults sectorResults, Eto.Forms.StackLayout layout, int width)
    {
      var layersSettingsHandler = ChameleonPlugIn.Instance.ChameleonLayersHandler;
      double totalBuildingsArea = sectorResults.BuildingsCategoryResults.Sum(o => o.Category.GetCategory2dFootprint(o.CategoryResult));
      double totalarea = sectorResults.SectorResult.SectorArea;

      // Each building category's share is its 2D footprint, taken from the category for its
      // result, divided by the whole sector area rather than by the building total.
      foreach (var category in sectorResults.BuildingsCategoryResults)
      {
        double categoryArea = category.Category.GetCategory2dFootprint(category.CategoryResult);
        AddBar(layout, category.Category.Name, layersSettingsHandler.GetLayerColor(category.Category.LayerId).ToEto(), categoryArea / totalarea, categoryArea, width);
      }
      // Buildings are left out here because the loop above has already drawn them, and trees are
      // left out too. Every remaining category gets a bar, even one with a footprint of 0, unlike
      // in the per-type view.
      var nonBuildingsCategories = sectorResults.CategoryResults.Where(o => (o.Category.Type != DataObjects.Enums.ChameleonObjectType.Building
        && o.Category.Type != DataObjects.Enums.ChameleonObjectType.Tree));
      foreach (var category in nonBuildingsCategories)
      {
        double categoryArea = category.Category.GetCategory2dFootprint(category.CategoryResult);
        AddBar(layout, category.Category.Name, layersSettingsHandler.GetLayerColor(category.Category.LayerId).ToEto(), categoryArea / totalarea, categoryArea, width);
      }
    }
  }
}
