/*
 * Shows the parking calculation results for one selected object: its parking type, computed area
 * and number of car spots. The constructor lays out a table with empty value labels once, and
 * UpdateObjectInfo overwrites their text from a Parking object on each call.
 */
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using ChameleonRhino.UI;
using Chameleon.ChameleonObjects;
using Chameleon.ChameleonCategories._2d;
using Chameleon.Extensions;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class ParkingObjectInfo : Section
    {
        public ParkingObjectInfo()
        {
            m_caption = new LocalizeStringPair("ParkingInfo", "Parking Calculations");

            InitializeLayout();
        }

        LocalizeStringPair m_caption;
        public override LocalizeStringPair Caption => m_caption;

        Label _typeLabel;
        Label _type;

        Label _areaLabel;
        Label _area;

        Label _spotsLabel;
        Label _spots;

        private void InitializeLayout()
        {
            _typeLabel = UIHelpers.GetLabel("Parking type");
            _type = UIHelpers.GetLabel("");

            _areaLabel = UIHelpers.GetLabel("Calculated area");
            _area = UIHelpers.GetLabel("");

            _spotsLabel = UIHelpers.GetLabel("Car parking places");
            _spots = UIHelpers.GetLabel("");

            var mainTable = new TableLayout
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(0, 0, 0, 10)
            };

            // Each row is a caption, an empty null cell, then the value, giving the same
            // three-column shape as the other object info sections.
            mainTable.Rows.Add(new TableRow(_typeLabel, null, _type));
            mainTable.Rows.Add(new TableRow(_areaLabel, null, _area));
            mainTable.Rows.Add(new TableRow(_spotsLabel, null, _spots));

            Content = mainTable;
        }

        public void UpdateObjectInfo(Parking data)
        {
            // The type is read from the category's UnderGround flag, not from the object: true
            // shows Underground and false shows Aboveground. A category other than ParkingCategory
            // throws at the cast.
            _type.Text = ((ParkingCategory)data.Category).UnderGround ? "Underground" : "Aboveground";
            _area.Text = data.Area.ToAreaString();
            _spots.Text = data.ParkingSpots.ToRoundedNumberString();
        }
    }
}
