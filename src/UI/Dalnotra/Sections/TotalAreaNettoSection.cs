/*
 * Shows the project's net floor area against its goal from the plugin settings. A total bar comes
 * first, then one text row per sector with its name and net area. AllMetricsSection also uses
 * GetTotalBar.
 */
using System;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Eto.Forms;
using ChameleonRhino.UI;
using Rhino.UI;
using Chameleon.UI.ChameleonSettings.Pages;

namespace Chameleon.UI.Dalnotra.Sections
{
    public class TotalAreaNettoSection : Section
    {
        private LocalizeStringPair m_caption;

        public override LocalizeStringPair Caption => m_caption;

        public TotalAreaNettoSection()
        {
            m_caption = new LocalizeStringPair("TotalNFA", "Total Net Floor Area");
        }

        /// <summary>
        /// Divides net area by the goal; for example, 4500 against 6000 gives 0.75. A goal of 0
        /// gives 0 for zero area and 1 otherwise, so nothing is divided by zero.
        /// </summary>
        private static double GetRatio(AreaCalculations sector, double totalAreaNettoGoal)
        {
            if (totalAreaNettoGoal != 0)
            {
                return (sector.SectorFloorAreaNetto / totalAreaNettoGoal);
            }
            return (sector.SectorFloorAreaNetto == 0) ? 0 : 1;
        }
        
        public static StackLayout GetTotalBar(int width, AreaCalculations totalData, ChameleonPlugIn plugIn, bool isSum = false)
        {
            var totalAreaNettoGoal = plugIn.ChameleonSettingsHandler.TotalAreaNettoGoal;

            var ratio = GetRatio(totalData, totalAreaNettoGoal);

            return UIHelpers.GetTotalBarLayout("Total Net Floor Area", width, ratio, totalData.SectorFloorAreaNetto.ToAreaString(),
                totalAreaNettoGoal.ToAreaString(), ChamiGraphics.TotalAreaNetto, isSum);
        }

        public void InitializeComponents(AnalyzerResults analyzerResults, ChameleonPlugIn plugIn, int panelWidth)
        {
            AreaCalculations totalData  = analyzerResults.TotalResults.SectorResult;
            // Uses the same margin rule as the other sections: 20 units less than the panel, and
            // at least 1.
            var              width      = Math.Max(panelWidth - 20, 1);

            var layout = GetTotalBar(width, totalData, plugIn);
            layout.SuspendLayout();

            foreach (var sectorData in analyzerResults.SectorResults)
            {
                // Sector rows have no bar or ratio, only the name and the area, which the null
                // spacer pushes to the right.
                layout.Items.Add(new StackLayout()
                {
                    Orientation = Orientation.Horizontal,
                    Items =
                    {
                        new Label() {Text = sectorData.SectorName},
                        null,
                        new Label() {Text = sectorData.SectorResult.SectorFloorAreaNetto.ToAreaString()}
                    }
                });
            }

            layout.ResumeLayout();
            Content = layout;
            this.Width = width;
        }
    }
}
