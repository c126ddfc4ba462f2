/*
 * Shows a resizable Eto dialog for editing one category. A shallow copy of the given category asks
 * its UI builder to fill a scrollable stack with sections. The dialog closes with that copy on OK,
 * or with a Cancel result that carries no category.
 */
using Chameleon.ChameleonCategories;
using Chameleon.UI.ChameleonSettings.Sections;
using Chameleon.DataObjects;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;

namespace Chameleon.UI.ChameleonSettings
{
    public class CategoryDialog : Dialog<DialogCategoryResult>
    {
        public CategoryDialog(ChameleonCategory category, CategoriesSection section)
        {
            Padding = new Padding(10, 5);
            Title = "Category Detail";
            WindowStyle = WindowStyle.Default;
            Resizable = true;

            // This is an exact type match, so a subclass of BuildingCategory would not get the
            // larger minimum size.
            if (category.GetType() == typeof(ChameleonCategories._3d.BuildingCategory))
            {
                MinimumSize = new Size(350, 550);
            }



            // Sections edit this copy rather than the passed category, and OK hands back the copy,
            // so the caller decides whether to adopt the edits.
            ChameleonCategory result = category.ShallowCopy();



            DefaultButton = new Button { Text = "OK" };
            // The lambda captures the same copy the sections were built on, so whatever they
            // changed is what OK returns.
            DefaultButton.Click += (sender, e) => Close(new DialogCategoryResult { DialogResult = DialogResult.Ok, ChameleonCategory = result });

            AbortButton = new Button { Text = "Cancel" };
            // ChameleonCategory is left unset here, so callers must check DialogResult before
            // reading it.
            AbortButton.Click += (sender, e) => Close(new DialogCategoryResult { DialogResult = DialogResult.Cancel });

            TableLayout buttonsLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow( null, DefaultButton, AbortButton )
                }
            };

            StackLayout stackLayout = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch, Spacing = 10 };

            // The builder gets the section as well as the layout to fill, so the inserted sections
            // can refer to it.
            result.UiBuilder.InsertCategorySections(stackLayout, section);

            Content = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    new StackLayoutItem { Control = new Scrollable { Content = stackLayout, Border = BorderType.None, Padding = new Padding(0,0,15,0)}, Expand = true},
                    buttonsLayout

                }
            };



        }
    }
}
