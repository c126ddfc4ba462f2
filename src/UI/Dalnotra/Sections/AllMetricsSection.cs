/*
 * Builds a summary panel that stacks one total bar per project metric: parking, bike parking, FSI,
 * FFR, gross floor area and net floor area. Each bar comes from the static GetTotalBar of the
 * matching section. Every bar is given the project-wide sector result and called with isSum set to
 * true.
 */
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.ChameleonSettings.Pages;
using Eto.Forms;
using Rhino.UI;
using System;

namespace Chameleon.UI.Dalnotra.Sections
{
    public class AllMetricsSection : Section
    {
        private LocalizeStringPair m_caption;

        public override LocalizeStringPair Caption => m_caption;

        public AllMetricsSection()
        {
            m_caption = new LocalizeStringPair("AllProjectMetrics", "Project Analysis");
        }
        
        public void InitializeComponents(AnalyzerResults analyzerResults, ChameleonPlugIn plugIn, int panelWidth)
        {
            // Leaves a 20-unit margin but never drops below 1; for example, 300 gives 280 and 15
            // gives 1.
            var width = Math.Max(panelWidth - 20, 1);

            var parkingBar = ParkingSection.GetTotalBar(width, analyzerResults.TotalResults.SectorResult, true);
            var bikeParkingBar = BikeParkingSection.GetTotalBar(width, analyzerResults.TotalResults.SectorResult, true);
            var densityBar = DensitySection.GetTotalBar(width, analyzerResults.TotalResults.SectorResult, plugIn, true);
            var fsiBar = FsiSection.GetTotalBar(width, analyzerResults.TotalResults.SectorResult, plugIn, true);
            var totalAreaBar = TotalAreaSection.GetTotalBar(width, analyzerResults.TotalResults.SectorResult, plugIn, true);
            var totalAreaNettoBar = TotalAreaNettoSection.GetTotalBar(width, analyzerResults.TotalResults.SectorResult, plugIn, true);
            
            // The display order differs from the build order, so FSI is shown before FFR.
            Content = new StackLayout()
            {
                Spacing = 5,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    parkingBar, bikeParkingBar,
                    fsiBar, densityBar,
                    totalAreaBar, totalAreaNettoBar
                }
            };
            
            this.Width = width;
        }
    }
}
