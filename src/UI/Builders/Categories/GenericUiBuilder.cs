/*
 * Builds the settings panels for any category with no fields of its own. The read-only view and
 * the editable view each hold only the shared basic settings table with the common category rows
 * from UIHelpers, added to the caller's StackLayout. The bike parking and solar panel builders
 * start from these same common rows and then append their extra rows.
 */
using Chameleon.ChameleonCategories;
using Chameleon.UI.ChameleonSettings.Sections;
using ChameleonRhino.UI;
using Eto.Forms;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;

namespace Chameleon.UI.Builders.Categories
{
    public class GenericUiBuilder : ICategoryUiBuilder
    {
        ChameleonCategory _category;

        public GenericUiBuilder(ChameleonCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var basicSettingsLayout = UIHelpers.GetBasicSettingsReadonlyLayout();
            
            UIHelpers.SetReadOnlyCategory(basicSettingsLayout, _category, layers);

            layout.Items.Add(basicSettingsLayout);
        }

        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            var basicSettingsLayout = UIHelpers.GetBasicSettingsLayout();

            UIHelpers.InsertCommonCategoryFields(basicSettingsLayout, _category, section);

            layout.Items.Add(basicSettingsLayout);
        }
    }
}
