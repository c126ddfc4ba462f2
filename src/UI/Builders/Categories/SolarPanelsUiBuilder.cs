/*
 * Builds the settings panels for a solar panel category: a read-only table that prints the energy
 * production per square metre as text, and an editable table where a stepper bound to the category
 * changes it. Both put the common category rows from UIHelpers first and the energy row last, then
 * add the table to the caller's StackLayout.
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
    public class SolarPanelsUiBuilder : ICategoryUiBuilder
    {
        SolarPanelCategory _category;
        public SolarPanelsUiBuilder(SolarPanelCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var basicSettingsLayout = UIHelpers.GetBasicSettingsReadonlyLayout();

            UIHelpers.SetReadOnlyCategory(basicSettingsLayout, _category, layers);

            basicSettingsLayout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Energy production [kWh/m²]" }), new TableCell(new Label { Text = _category.EnergyProductionPerM2.ToString() })));

            layout.Items.Add(basicSettingsLayout);
        }

        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            // The stepper is made and bound before the table exists, so only its row placement
            // depends on order. MinValue keeps the value at 0.01 or above, shown to two decimals;
            // one 0.1 step moves 0.05 to 0.15.
            var energyProductionStepper = new NumericStepper()
            {
                MinValue = 0.01,
                Increment = 0.1,
                DecimalPlaces = 2
            };
            energyProductionStepper.Bind(ns => ns.Value, _category, c => c.EnergyProductionPerM2, mode: DualBindingMode.TwoWay);
            var basicSettingsLayout =  UIHelpers.GetBasicSettingsLayout();

            UIHelpers.InsertCommonCategoryFields(basicSettingsLayout, _category, section);

            basicSettingsLayout.Rows.Add(new TableRow(new TableCell(new Label { Text = "Energy production [kWh/m²]" }), new TableCell(energyProductionStepper)));

            layout.Items.Add(basicSettingsLayout);
        }
    }
}
