/*
 * Builds the sector category's panel rows with no category-specific fields: the read-only table
 * shows only the common rows, and the editable table offers just the Rhino layer field rather than
 * the full common field set the other builders insert.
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
    public class SectorUiBuilder : ICategoryUiBuilder
    {
        private SectorCategory _category;

        public SectorUiBuilder(SectorCategory category)
        {
            _category = category;
        }

        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layers)
        {
            var table = UIHelpers.GetBasicSettingsReadonlyLayout();
            UIHelpers.SetReadOnlyCategory(table, _category, layers);

            layout.Items.Add(table);
        }

        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            var table = UIHelpers.GetBasicSettingsLayout();
            UIHelpers.InsertRhinoLayerField(table, _category, section);

            layout.Items.Add(table);
        }
    }
}
