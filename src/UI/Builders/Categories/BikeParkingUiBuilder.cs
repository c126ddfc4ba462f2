/*
 * Builds the settings panels for a bike parking category in two forms: a read-only table that
 * shows the ratio as text, and an editable table whose stepper is bound to the category. Both
 * start from the shared basic settings layout and the common category rows from UIHelpers. They
 * then append the one bike-specific row and add the table to the caller's StackLayout.
 */
using Chameleon.ChameleonCategories._2d;
using Chameleon.UI.ChameleonSettings.Sections;
using ChameleonRhino.UI;
using Eto.Forms;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;

namespace Chameleon.UI.Builders.Categories
{
    public class BikeParkingUiBuilder : ICategoryUiBuilder
    {
        /// <summary>
        /// The category whose values both panels show; the editable panel changes it in place.
        /// </summary>
        BikeParkingCategory _category;
        public BikeParkingUiBuilder(BikeParkingCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var basicSettingsLayout = UIHelpers.GetBasicSettingsReadonlyLayout();

            UIHelpers.SetReadOnlyCategory(basicSettingsLayout, _category, layers);

            basicSettingsLayout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Bike parking lot ratio [m²/spot]" }), new TableCell(new Label { Text = _category.BikeParkingRatio.ToString() })));

            layout.Items.Add(basicSettingsLayout);
        }

        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            var basicSettingsLayout = UIHelpers.GetBasicSettingsLayout();

            UIHelpers.InsertCommonCategoryFields(basicSettingsLayout, _category, section);

            var bikeParkingRatioNumericStepper = new NumericStepper
            {
                Increment = 0.1,
                DecimalPlaces = 3
            };
            // Two-way binding writes every stepper change into BikeParkingRatio on the held
            // category.
            bikeParkingRatioNumericStepper.Bind(tb => tb.Value, _category, res => res.BikeParkingRatio, mode: DualBindingMode.TwoWay);

            basicSettingsLayout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Bike parking lot ratio [m²/spot]" }), bikeParkingRatioNumericStepper));

            layout.Items.Add(basicSettingsLayout);
        }
    }
}
