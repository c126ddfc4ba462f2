/*
 * Builds the tree category's panel rows: a read-only table with the common fields, tree radius and
 * yearly CO2 uptake per tree, and an editable table with two steppers bound to those same category
 * properties. Both tables put the common fields first and the two tree rows after them in the same
 * order.
 */
using Eto.Drawing;
using Eto.Forms;
using Chameleon.ChameleonCategories._1d;
using Chameleon.UI.ChameleonSettings.Sections;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ChameleonRhino.UI;

namespace Chameleon.UI.Builders.Categories
{
    public class TreeUiBuilder : ICategoryUiBuilder
    {
        private TreeCategory _category;

        public TreeUiBuilder(TreeCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var table = UIHelpers.GetBasicSettingsReadonlyLayout();
            UIHelpers.SetReadOnlyCategory(table, _category, layers);
            // Values use default ToString formatting, so they can show more decimals than the
            // editable steppers display.
            table.Rows.Add(
                new TableRow(
                    new TableCell(new Label { Text = "Tree radius" }),
                    new TableCell(new Label { Text = _category.TreeRadius.ToString() })
                    )
                );

            table.Rows.Add(
                new TableRow(
                    new TableCell(new Label { Text = "CO2 consumption [CO2kg/Tree/Year]" }),
                    new TableCell(new Label { Text = _category.TreeCO2Consumption.ToString() })
                    )
                );

            layout.Items.Add(table);
        }
        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            // Radius is held between 1 and 10 in steps of 0.1 with one decimal, so a value such as
            // 0.5 cannot be entered and stepping down from 1.0 stays at 1.0.
            var treeRadiusBox = new NumericStepper
            {
                Increment = 0.1,
                DecimalPlaces = 1,
                MaxValue = 10,
                MinValue = 1
            };
            treeRadiusBox.Bind(tb => tb.Value, _category, res => res.TreeRadius);

            // The increment of 0.01 matches the two decimal places shown, so every step changes
            // the displayed value.
            var co2ConsumptionBox = new NumericStepper
            {
                Increment = 0.01,
                DecimalPlaces = 2,
                MaxValue = 100,
                MinValue = 0
            };
            // Values from 0 to 100 are accepted, and the binding writes each step straight to
            // TreeCO2Consumption.
            co2ConsumptionBox.Bind(tb => tb.Value, _category, res => res.TreeCO2Consumption);

            var table = UIHelpers.GetBasicSettingsLayout();
            UIHelpers.InsertCommonCategoryFields(table, _category, section);

            // Extended category fields
            table.Rows.Add(new TableRow(new TableCell(new Label { Text = "Tree radius" }), treeRadiusBox));
            table.Rows.Add(new TableRow(new TableCell(new Label { Text = "CO2 consumption [CO2kg/Tree/Year]" }), co2ConsumptionBox));

            layout.Items.Add(table);
        }
    }
}
