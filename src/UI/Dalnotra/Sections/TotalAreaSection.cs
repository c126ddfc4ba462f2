/*
 * Shows the project's gross floor area against its goal from the plugin settings. A total bar
 * comes first, then one text row per sector with its name and gross area. GetTotalBar is shared
 * with AllMetricsSection, which calls it with isSum set to true.
 */
using System;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Eto.Forms;
using ChameleonRhino.UI;
using Rhino.UI;

namespace Chameleon.UI.Dalnotra.Sections
{
    public class TotalAreaSection : Section
    {
        private LocalizeStringPair m_caption;

        public override LocalizeStringPair Caption => m_caption;

        public TotalAreaSection()
        {
            m_caption = new LocalizeStringPair("TotalGrossFloorArea", "Total Gross Floor Area");
        }

        /// <summary>
        /// Divides gross area by the goal; for example, 9000 against 12000 gives 0.75. With a goal
        /// of 0 the result is 0 for no area and 1 for any other value, so nothing is divided by
        /// zero.
        /// </summary>
        private static double GetRatio(AreaCalculations sector, double totalAreaGoal)
        {
            if (totalAreaGoal != 0)
            {
                return (sector.SectorFloorArea / totalAreaGoal);
            }
            return (sector.SectorFloorArea == 0) ? 0 : 1;
        }
        
        public static StackLayout GetTotalBar(int width, AreaCalculations totalData, ChameleonPlugIn plugIn, bool isSum = false)
        {
            var totalAreaGoal = plugIn.ChameleonSettingsHandler.TotalAreaGoal;

            var ratio = GetRatio(totalData, totalAreaGoal);

            return UIHelpers.GetTotalBarLayout("Total Gross Floor Area", width, ratio, totalData.SectorFloorArea.ToAreaString(),
                totalAreaGoal.ToAreaString(), ChamiGraphics.TotalArea, isSum);
        }

        public void InitializeComponents(AnalyzerResults analyzerResults, ChameleonPlugIn plugIn, int panelWidth)
        {
            AreaCalculations totalData  = analyzerResults.TotalResults.SectorResult;
            var              width      = Math.Max(panelWidth - 20, 1);

            var layout = GetTotalBar(width, totalData, plugIn);
            // Suspending the layout lets all sector rows be added before it is laid out again.
            layout.SuspendLayout();

            foreach (var sectorData in analyzerResults.SectorResults)
            {
                // Rows show only the sector name and gross area; no ratio is drawn for each
                // sector.
                layout.Items.Add(new StackLayout()
                {
                    Orientation = Orientation.Horizontal,
                    Items =
                    {
                        new Label() {Text = sectorData.SectorName},
                        null,
                        new Label() {Text = sectorData.SectorResult.SectorFloorArea.ToAreaString()}
                    }
                });
            }

            layout.ResumeLayout();
            Content = layout;
            this.Width = width;
        }
    }
}
