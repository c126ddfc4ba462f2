/*
 * Builds the parking category's panel rows: a read-only table with the common fields, the
 * area-per-spot ratio and an underground Yes/No, and an editable table with a ratio stepper and an
 * underground checkbox, both bound to the category.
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
    public class ParkingUiBuilder : ICategoryUiBuilder
    {
        private ParkingCategory _category;

        public ParkingUiBuilder(ParkingCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var table = UIHelpers.GetBasicSettingsReadonlyLayout();
            UIHelpers.SetReadOnlyCategory(table, _category, layers);
            table.Rows.Add(
                new TableRow(
                    new TableCell(new Label { Text = "Area per parking place ratio [m²/spot]" }), 
                    new TableCell(new Label { Text = _category.ParkingRatio.ToString() })
                    )
                );
            // In the read-only table the underground flag is printed as the word Yes or No, since
            // this table holds only labels.
            table.Rows.Add(
                new TableRow(
                    new TableCell(new Label { Text = "Underground parking" }), 
                    new TableCell(new Label { Text = _category.UnderGround ? "Yes" : "No" })
                    )
                );

            layout.Items.Add(table);
        }
        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            // No minimum or maximum is set here, so the stepper's own limits apply; it moves by
            // 0.1 with three decimals.
            var parkingRatioInput = new NumericStepper
            {
                Increment = 0.1,
                DecimalPlaces = 3
            };
            parkingRatioInput.Bind(tb => tb.Value, _category, res => res.ParkingRatio);

            // Ticking the box writes straight to UnderGround, the same flag the read-only view
            // prints as Yes/No.
            var isUnderground = new CheckBox();
            isUnderground.Bind(tb => tb.Checked, _category, res => res.UnderGround);

            var table = UIHelpers.GetBasicSettingsLayout();
            // Common fields precede both parking rows.
            UIHelpers.InsertCommonCategoryFields(table, _category, section);

            // Extended category fields
            table.Rows.Add(new TableRow(new TableCell(new Label { Text = "Area per parking place ratio [m²/spot]" }), parkingRatioInput));
            table.Rows.Add(new TableRow(new TableCell(new Label { Text = "Underground parking" }), isUnderground));

            layout.Items.Add(table);
        }
    }
}
