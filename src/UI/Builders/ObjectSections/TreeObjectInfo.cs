/*
 * Shows the calculation results for one tree object: its radius, taken from the tree's category,
 * and its yearly CO2 consumption. The labels are made in field initializers and the table is
 * assembled once in the constructor. UpdateObjectInfo rewrites the two value texts for each Tree
 * passed in.
 */
using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using ChameleonRhino.UI;
using Chameleon.ChameleonObjects;
using Chameleon.Extensions;
using Chameleon.ChameleonCategories._1d;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class TreeObjectInfo : Section
    {
        public TreeObjectInfo()
        {
            m_caption = new LocalizeStringPair("TreeCalculations", "Tree Calculations");

            InitializeLayout();
        }

        LocalizeStringPair m_caption;
        public override LocalizeStringPair Caption => m_caption;

        /// <summary>
        /// Field initializers run before the constructor body, so these labels already exist when
        /// InitializeLayout adds them to the table.
        /// </summary>
        Label _treeRadiusLabel = Section.GetLabel("Tree radius");
        Label _treeRadius = Section.GetLabel("");

        Label _co2ConsumptionLabel = Section.GetLabel("CO2 consumption [kg/year]");
        Label _co2Consumption = Section.GetLabel("");

        private void InitializeLayout()
        {
            TableLayout mainTable = new TableLayout
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(0, 0, 0, 10)
            };

            mainTable.Rows.Add(new TableRow(_treeRadiusLabel, null, _treeRadius));
            mainTable.Rows.Add(new TableRow(_co2ConsumptionLabel, null, _co2Consumption));

            Content = mainTable;
        }

        public void UpdateObjectInfo(Tree data)
        {
            _co2Consumption.Text = data.TreeCO2Consumption.ToNumberString();
            _treeRadius.Text = ((TreeCategory)data.Category).TreeRadius.ToDistanceString();
        }
    }
}
