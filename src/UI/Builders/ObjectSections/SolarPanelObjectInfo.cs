/*
 * Shows the solar panel results for one selected object, its computed area and yearly energy
 * production, in a two-row table that the constructor builds once. UpdateObjectInfo replaces the
 * value label texts from a SolarPanel object on each call.
 */
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using ChameleonRhino.UI;
using Chameleon.ChameleonObjects;
using Chameleon.Extensions;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class SolarPanelObjectInfo : Section
    {
        public SolarPanelObjectInfo()
        {
            m_caption = new LocalizeStringPair("SolarPanelInfo", "Solar Panel Calculations");

            InitializeLayout();
        }

        LocalizeStringPair m_caption;
        public override LocalizeStringPair Caption => m_caption;

        Label _areaLabel;
        Label _area;

        Label _energyOutputLabel;
        Label _energyOutput;

        private void InitializeLayout()
        {
            _areaLabel = UIHelpers.GetLabel("Calculated area");
            _area = UIHelpers.GetLabel("");

            _energyOutputLabel = UIHelpers.GetLabel("Energy production");
            _energyOutput = UIHelpers.GetLabel("");

            TableLayout mainTable = new TableLayout
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(0, 0, 0, 10)
            };

            mainTable.Rows.Add(new TableRow(_areaLabel, null, _area));
            mainTable.Rows.Add(new TableRow(_energyOutputLabel, null, _energyOutput));

            Content = mainTable;
        }

        public void UpdateObjectInfo(SolarPanel data)
        {
            _area.Text = data.Area.ToAreaString();
            // The unit is appended directly after the formatted number with no space; if
            // ToNumberString returns 1200, the label reads 1200kWh/year.
            _energyOutput.Text = data.SolarPanelsOutputEnergy.ToNumberString() + "kWh/year";
        }
    }
}
