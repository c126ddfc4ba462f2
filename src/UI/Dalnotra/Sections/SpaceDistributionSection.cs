/*
 * Draws a pie chart of how floor area splits between building types or building categories, with a
 * colour legend and the total floor area underneath. UpdateSection takes either the whole-analysis
 * totals or one sector's results. It then fills a legend through InitPerType or InitPerCategory,
 * renders the chart into a fresh bitmap and replaces the section's whole content. The constructor
 * lays nothing out, so the section shows no content until UpdateSection is first called.
 */
#region

using System;
using System.Linq;

using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.Components;

using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;
using Rhino.UI.Controls;

using Bitmap = Eto.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Graphics = Eto.Drawing.Graphics;
using Image = Eto.Drawing.Image;

#endregion

namespace Chameleon.UI.Dalnotra.Sections;

public class SpaceDistributionSection : Section {
    private LocalizeStringPair m_caption;

    public override LocalizeStringPair Caption => m_caption;

    private ImageView _imageView = new ImageView();

    public SpaceDistributionSection() {
        m_caption = new LocalizeStringPair("SpaceDistribution", "Space Distribution");
    }

    /// <summary>
    /// An empty or null sectorId selects the analysis totals, and any other value is compared
    /// against each sector's SectorId in string form. perType chooses the per-type chart and legend
    /// over the per-category ones.
    /// </summary>
    public void UpdateSection(AnalyzerResults analysis, String sectorId, Boolean perType, int panelWidth) {
        // Every call draws on a new fixed 250 by 250 RGBA bitmap, so nothing from an earlier chart
        // carries over.
        var canvas = new Bitmap(250, 250, PixelFormat.Format32bppRgba);
        var graphics = new Graphics(canvas);

        var legend = new TableLayout() {
            Spacing = new Size(10, 5)
        };

        var sectorResult = String.IsNullOrEmpty(sectorId)
            ? analysis.TotalResults
            : analysis.SectorResults.FirstOrDefault(o => o.SectorId.ToString() == sectorId)!;

        if (perType) {
            InitPerType(sectorResult.SectorResult, legend);
            new PieChart(graphics, 10, 60).PlotBuildingTypes(sectorResult.SectorResult);
        }
        else {
            InitPerCategory(sectorResult, legend);
            new PieChart(graphics, 10, 60).PlotBuildingCategories(sectorResult);
        }


        // Disposing the Graphics ends drawing on the bitmap, so this happens before the bitmap is
        // given to the image view.
        graphics.Dispose();
        _imageView.Image = canvas;
        // The content is replaced rather than updated, so the previous legend rows and total label
        // are discarded on every call.
        Content = new StackLayout {
            Spacing = 5,
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Items = {
                _imageView,
                legend
            }
        };

        ((StackLayout)Content).Items.Add(new Divider { Color = ChamiGraphics.DarkGray });

        ((StackLayout)Content).Items.Add(new StackLayout {
            Orientation = Orientation.Horizontal,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Items = {
                new Label { Text = "Total floor area" },
                null,
                new Label { Text = sectorResult.SectorResult.SectorFloorArea.ToAreaString() }
            }
        });

        // The width follows the panel less 20, but never drops below 1. For example, panelWidth
        // 300 gives 280, and panelWidth 15 gives 1.
        Width = Math.Max(panelWidth - 20, 1);
    }

    /// <summary>
    /// Adds one legend row for each of the residential, offices and services areas that is
    /// non-zero, always in that order. Each row has a 15 by 15 colour swatch, a name, a spacer, the
    /// area and its share of the sector floor area. For example, 300 residential out of a 1200
    /// total gives 0.25, shown as 25%.
    /// </summary>
    private void InitPerType(AreaCalculations sectorResults, TableLayout legend) {
        var totalArea = sectorResults.SectorFloorArea;

        if (sectorResults.SectorResidentialArea != 0) {
            var residentialPercentage = sectorResults.SectorResidentialArea / totalArea;

            legend.Rows.Add(new TableRow {
                Cells = {
                    new StackLayout { Width = 15, Height = 15, BackgroundColor = ChamiGraphics.Residential },
                    new Label { Text = "Residential area" },
                    null,
                    new Label { Text = sectorResults.SectorResidentialArea.ToAreaString() },
                    new Label { Text = $"( {(residentialPercentage * 100).ToNumberString()}% )", Font = new Font(FontFamilies.Sans, 8, FontStyle.Italic) }
                }
            });
        }

        if (sectorResults.SectorOfficesArea != 0) {
            var officesPercentage = sectorResults.SectorOfficesArea / totalArea;

            legend.Rows.Add(new TableRow {
                Cells = {
                    new StackLayout { Width = 15, Height = 15, BackgroundColor = ChamiGraphics.Offices },
                    new Label { Text = "Offices area" },
                    null,
                    new Label { Text = sectorResults.SectorOfficesArea.ToAreaString() },
                    new Label { Text = $"( {(officesPercentage * 100).ToNumberString()}% )", Font = new Font(FontFamilies.Sans, 8, FontStyle.Italic) }
                }
            });
        }

        if (sectorResults.SectorServicesArea != 0) {
            var servicesPercentage = sectorResults.SectorServicesArea / totalArea;

            legend.Rows.Add(new TableRow {
                Cells = {
                    new StackLayout { Width = 15, Height = 15, BackgroundColor = ChamiGraphics.Services },
                    new Label { Text = "Services area" },
                    null,
                    new Label { Text = sectorResults.SectorServicesArea.ToAreaString() },
                    new Label { Text = $"( {(servicesPercentage * 100).ToNumberString()}% )", Font = new Font(FontFamilies.Sans, 8, FontStyle.Italic) }
                }
            });
        }
    }

    /// <summary>
    /// Adds one legend row per building category result, in the order the results are listed. Each
    /// swatch uses the colour that the plugin's layer handler returns for that category's layer id.
    /// </summary>
    private void InitPerCategory(PerSectorResults sectorResults, TableLayout legend) {
        var chameleonLayersHandler = ChameleonPlugIn.Instance.ChameleonLayersHandler;
        var totalArea = sectorResults.SectorResult.SectorFloorArea;

        foreach (var categoryResult in sectorResults.BuildingsCategoryResults) {
            // A zero sector total gives 0% instead of dividing. Otherwise, for example, 450 out of
            // 1500 gives 0.3, shown as 30%.
            var percentage = totalArea == 0 ? 0 : categoryResult.CategoryResult.SectorFloorArea / totalArea;
            var color = chameleonLayersHandler.GetLayerColor(categoryResult.Category.LayerId);

            legend.Rows.Add(new TableRow {
                Cells = {
                    new StackLayout { Width = 15, Height = 15, BackgroundColor = color.ToEto() },
                    new Label { Text = categoryResult.Category.Name },
                    null,
                    new Label { Text = categoryResult.CategoryResult.SectorFloorArea.ToAreaString() },
                    new Label { Text = $"( {(percentage * 100).ToNumberString()}% )", Font = new Font(FontFamilies.Sans, 8, FontStyle.Italic) }
                }
            });
        }
    }
}
