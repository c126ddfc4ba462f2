/*
 * Builds the farm category's panel rows in two forms: a read-only table showing the common
 * category fields plus crop yield, and an editable table whose crop-yield stepper is bound to the
 * category so edits land on it directly.
 */
using Eto.Drawing;
using Eto.Forms;
using Chameleon.ChameleonCategories._2d;
using Chameleon.UI.ChameleonSettings.Sections;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ChameleonRhino.UI;

namespace Chameleon.UI.Builders.Categories
{
    public class FarmUiBuilder : ICategoryUiBuilder
    {
        private FarmCategory _category;

        public FarmUiBuilder(FarmCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var table = UIHelpers.GetBasicSettingsReadonlyLayout();
            UIHelpers.SetReadOnlyCategory(table, _category, layers);
            table.Rows.Add(
                new TableRow(
                    new TableCell(new Label { Text = "Crop yield [kg/m²]" }),
                    new TableCell(new Label { Text = _category.FoodProductionPerM2.ToString() })
                    )
                );
            layout.Items.Add(table);
        }
        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            // The stepper starts at 0.01, so a yield of zero or less cannot be entered here; it
            // moves in steps of 0.1 with two decimals shown.
            var cropYieldBox = new NumericStepper
            {
                MinValue = 0.01,
                Increment = 0.1,
                DecimalPlaces = 2
            };
            cropYieldBox.Bind(ns => ns.Value, _category, c => c.FoodProductionPerM2);

            var table = UIHelpers.GetBasicSettingsLayout();
            UIHelpers.InsertCommonCategoryFields(table, _category, section);
            // Common fields go in first, so the crop-yield row always ends the table.
            table.Rows.Add(new TableRow(new TableCell(new Label { Text = "Crop yield [kg/m²]" }), cropYieldBox));

            layout.Items.Add(table);
        }
    }
}
