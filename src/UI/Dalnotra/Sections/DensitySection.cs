/*
 * Shows the Floor Footprint Ratio against the density goal from the plugin settings. A total bar
 * for the whole project comes first, then one bar for each sector. Both use GetRatio, and
 * AllMetricsSection reuses the total bar with isSum set to true.
 */
using System;
using Eto.Drawing;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.ChameleonSettings.Pages;
using Eto.Forms;
using ChameleonRhino.UI;
using Rhino.UI;

namespace Chameleon.UI.Dalnotra.Sections
{
    public class DensitySection : Section
    {
        private LocalizeStringPair m_caption;

        public override LocalizeStringPair Caption => m_caption;

        public DensitySection()
        {
            m_caption = new LocalizeStringPair("FFR", "Floor Footprint Ratio (FFR)");
        }

        /// <summary>
        /// Returns progress of the density toward the goal; for example, 1.5 against a goal of 2
        /// gives 0.75. With a goal of 0 there is nothing to divide by, so the ratio is 0 when the
        /// density is also 0 and 1 otherwise.
        /// </summary>
        private static double GetRatio(AreaCalculations sector, double densityGoal)
        {
            if (densityGoal != 0)
            {
                return (sector.SectorDensity / densityGoal);
            }
            return (sector.SectorDensity == 0) ? 0 : 1;
        }
        
        public static StackLayout GetTotalBar(int width, AreaCalculations totalData, ChameleonPlugIn plugIn, bool isSum = false)
        {
            var totalDensityGoal = plugIn.ChameleonSettingsHandler.TotalDensityGoal;

            var ratio = GetRatio(totalData, totalDensityGoal);

            // The goal is printed with plain ToString, while the measured value uses
            // ToNumberString.
            return UIHelpers.GetTotalBarLayout("Floor Footprint Ratio (FFR)", width, ratio, totalData.SectorDensity.ToNumberString(),
                totalDensityGoal.ToString() , ChamiGraphics.Density, isSum);
        }

        public void InitializeComponents(AnalyzerResults analyzerResults, ChameleonPlugIn plugIn, int panelWidth)
        {
            var densityGoal  = plugIn.ChameleonSettingsHandler.TotalDensityGoal;
            int width        = Math.Max(panelWidth - 20, 1);

            var layout = GetTotalBar(width, analyzerResults.TotalResults.SectorResult, plugIn);
            // The layout is suspended while sector rows are appended and resumed before it is
            // assigned as content.
            layout.SuspendLayout();

            foreach (var sectorData in analyzerResults.SectorResults)
            {
                AreaCalculations sector = sectorData.SectorResult;

                var ratio = GetRatio(sector, densityGoal);
                // Each sector is measured against the same total goal. The bar length is capped at
                // the full width, but the label keeps the real percentage; for example, ratio 1.25
                // at width 280 draws a 280-unit bar and shows 125%.
                layout.Items.Add(ChamiGraphics.GetSingleBar((int)(Math.Min(1, ratio) * width), ChamiGraphics.Density,
                    new StackLayout()
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 5,
                        Items =
                        {
                            new Label() {Text = sectorData.SectorName},
                            null,
                            new Label() {Text = sector.SectorDensity.ToNumberString()},
                            new Label() {Text = $"( {(ratio * 100).ToNumberString()}% )", 
                                Font = new Font(FontFamilies.Sans, 8, FontStyle.Italic)}
                        }
                    }));
            }

            layout.ResumeLayout();
            Content = layout;
            this.Width = width;
        }
    }
}
