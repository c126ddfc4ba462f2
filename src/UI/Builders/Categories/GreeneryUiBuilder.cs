/*
 * Builds the greenery category's panel rows: a read-only table with the common fields and the area
 * ratio, and an editable table whose area-ratio stepper is bound to the category.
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
    public class GreeneryUiBuilder : ICategoryUiBuilder
    {
        private GreeneryCategory _category;

        public GreeneryUiBuilder(GreeneryCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var table = UIHelpers.GetBasicSettingsReadonlyLayout();
            UIHelpers.SetReadOnlyCategory(table, _category, layers);
            // AreaRatio.ToString() uses default formatting, so the label is not rounded to the
            // three decimals the stepper shows.
            table.Rows.Add(
                new TableRow(
                    new TableCell(new Label { Text = "Greenery area ratio" }),
                    new TableCell(new Label { Text = _category.AreaRatio.ToString() })
                    )
                );

            layout.Items.Add(table);
        }

        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            // The ratio is limited to 0–1 with three decimals; stepping up from 0.95 by 0.1 stops
            // at the 1.0 maximum.
            var areaRatioBox = new NumericStepper
            {
                Increment = 0.1,
                DecimalPlaces = 3,
                MaxValue = 1.0,
                MinValue = 0
            };
            areaRatioBox.Bind(tb => tb.Value, _category, res => res.AreaRatio);

            var table = UIHelpers.GetBasicSettingsLayout();
            // Common fields come before the ratio row, which therefore ends the table.
            UIHelpers.InsertCommonCategoryFields(table, _category, section);

            // Extended category fields
            table.Rows.Add(new TableRow(new TableCell(new Label { Text = "Greenery area ratio" }), areaRatioBox));

            layout.Items.Add(table);
        }
    }
}
