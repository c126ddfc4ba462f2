/*
 * Shows the greenery calculation results for one selected object as a three-row table of caption
 * and value labels. The constructor builds the table once with empty value labels.
 * UpdateObjectInfo fills them from a Greenery object on each call, so the same section is reused
 * across selections.
 */
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using ChameleonRhino.UI;
using Chameleon.ChameleonObjects;
using Chameleon.Extensions;
using Chameleon.ChameleonCategories._2d;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class GreeneryObjectInfo : Section
    {
        public GreeneryObjectInfo()
        {
            m_caption = new LocalizeStringPair("GreeneryInfo", "Greenery Calculations");

            InitializeLayout();
        }

        LocalizeStringPair m_caption;
        public override LocalizeStringPair Caption => m_caption;

        Label _areaLabel;
        Label _area;
        Label _areaRatioLabel;
        Label _areaRatio;
        Label _areaNettoLabel;
        Label _areaNetto;

        private void InitializeLayout()
        {
            _areaLabel = UIHelpers.GetLabel("Calculated area");
            // Value labels start empty and are filled only by UpdateObjectInfo.
            _area = UIHelpers.GetLabel("");

            _areaRatioLabel = UIHelpers.GetLabel("Greenery area ratio");
            _areaRatio = UIHelpers.GetLabel("");

            _areaNettoLabel = UIHelpers.GetLabel("Effective greenery area");
            _areaNetto = UIHelpers.GetLabel("");

            TableLayout table = new TableLayout
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(0, 0, 0, 10)
            };

            table.Rows.Add(new TableRow(_areaLabel, null, _area));
            table.Rows.Add(new TableRow(_areaRatioLabel, null, _areaRatio));
            table.Rows.Add(new TableRow(_areaNettoLabel, null, _areaNetto));

            Content = table;
        }

        public void UpdateObjectInfo(Greenery data)
        {
            _area.Text = data.Area.ToAreaString();
            // The ratio comes from the object's category, not the object itself, so the cast
            // throws InvalidCastException if the Greenery holds a category other than
            // GreeneryCategory.
            _areaRatio.Text = ((GreeneryCategory)data.Category).AreaRatio.ToNumberString();
            _areaNetto.Text = data.GreeneryArea.ToAreaString();
        }
    }
}
