/*
 * Shows a farm's calculated area and yearly crop yield as two caption and value rows. The
 * constructor builds the table once with empty value labels, and UpdateObjectInfo then fills those
 * labels from a Farm each time it is called.
 */
#region


using Chameleon.ChameleonObjects;
using Chameleon.Extensions;

using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;

#endregion

namespace Chameleon.UI.Builders.ObjectSections;

public class FarmObjectInfo : Section {
    private LocalizeStringPair m_caption;

    public override LocalizeStringPair Caption => m_caption;

    private Label _areaLabel;
    private Label _area;
    private Label cropYieldLabel;
    private Label cropYield;

    public FarmObjectInfo() {
        m_caption = new LocalizeStringPair("FarmInfo", "Farm Info");
        InitializeLayout();
    }

    private void InitializeLayout() {
        _areaLabel = GetLabel("Calculated area");
        _area = GetLabel("");
        cropYieldLabel = GetLabel("Crop yield");
        cropYield = GetLabel("");

        // The null middle cell in each row leaves an empty column between a caption and its value.
        var table = new TableLayout() {
            Spacing = new Size(15, 7),
            Padding = new Padding(0, 0, 0, 10),
            Rows = {
                new TableRow(_areaLabel, null, _area),
                new TableRow(cropYieldLabel, null, cropYield ),
            },
        };
        
        Content = table;
    }
    
    public void UpdateObjectInfo(Farm? data) {
        _area.Text = data.Area.ToAreaString();
        // The production figure is formatted by ToNumberString and the fixed kg/year unit is
        // appended with no space in between.
        cropYield.Text = data.FarmFoodProduction.ToNumberString() + "kg/year";
    }
}
