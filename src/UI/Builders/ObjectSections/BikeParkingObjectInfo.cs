/*
 * Shows the computed area and bike parking place count of one bike parking object as a two-row
 * caption/value table. The constructor builds the table once with empty value labels.
 * UpdateObjectInfo only rewrites the two value texts, so it can be called repeatedly without
 * touching the layout.
 */
using Eto.Drawing;
using Eto.Forms;
using Chameleon.ChameleonObjects;
using Rhino.UI;
using static Chameleon.Extensions.Utils;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class BikeParkingObjectInfo : Section
    {
        LocalizeStringPair m_caption;
        
        public override LocalizeStringPair Caption => m_caption;
        
        public BikeParkingObjectInfo()
        {
            m_caption = new LocalizeStringPair("BikeParkingInfo", "Bike Parking Calculations");
            InitializeLayout();
        }
        
        void InitializeLayout()
        {
            _areaLabel = GetLabel("Calculated area");
            _area = GetLabel("");
            _spotsLabel = GetLabel("Bike parking places");
            _spots = GetLabel("");
            
            TableLayout layout = new TableLayout()
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(0, 0, 0, 10),
                Rows =
                {
                    new TableRow(new Control[] { _areaLabel, null, _area }),
                    new TableRow(new Control[] { _spotsLabel, null, _spots }),
                }
            };

            Content = layout;
        }
        
        /// <summary>
        /// Formats Area with ToAreaString and BikeParkingsCount with ToRoundedNumberString. data
        /// must not be null, since both members are read without a check.
        /// </summary>
        public void UpdateObjectInfo(BikeParking data)
        {
            _area.Text = data.Area.ToAreaString();
            _spots.Text = data.BikeParkingsCount.ToRoundedNumberString();
        }
        
        Label _areaLabel;
        Label _area;
        Label _spotsLabel;
        Label _spots;
    }
}
