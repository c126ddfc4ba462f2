/*
 * Contract for a category's settings UI. One method adds editable sections for the category to a
 * layout; the other adds read-only sections, given the layers keyed by their Guid.
 */
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Chameleon.UI.ChameleonSettings.Sections;
using Eto.Forms;

namespace Chameleon.UI.Builders.Categories
{
    /// <summary>
    /// Builds UX for specific category.
    /// </summary>
    public interface ICategoryUiBuilder
    {
        void InsertCategorySections(StackLayout layout, CategoriesSection section);

        void InsertCategoryReadonlySections(StackLayout layout, Dictionary<Guid, Layer> layersDict);
    }
}
