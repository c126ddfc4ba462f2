/*
 * Shows a fixed-size picker that creates one new category with default settings. The picked
 * category is returned as the dialog result as soon as its button is clicked. The two flags choose
 * one of three button sets: building types, else region kinds, else a single tree option. There is
 * no OK button, because every choice button closes the dialog itself. Cancel is the only other way
 * out, and it carries no category.
 */
using Chameleon.ChameleonCategories._1d;
using Chameleon.ChameleonCategories._2d;
using Chameleon.ChameleonCategories._3d;
using Chameleon.DataObjects;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.DataObjects.Enums;
using Eto.Drawing;
using Eto.Forms;

namespace Chameleon.UI.ChameleonSettings
{
    public class NewCategoryDialog : Dialog<DialogCategoryResult>
    {
        public NewCategoryDialog(bool showBuildings, bool showRegions)
        {
            Padding = new Padding(5);
            Resizable = false;
            WindowStyle = WindowStyle.Default;

            // The Cancel result leaves ChameleonCategory unset, so callers must check DialogResult
            // first.
            AbortButton = new Button { Text = "Cancel" };
            AbortButton.Click += (sender, e) => Close(new DialogCategoryResult() { DialogResult = DialogResult.Cancel });

            // The fixed width sets the button column's width, since the dialog cannot be resized.
            StackLayout stackLayout = new StackLayout()
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = 5,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Width = 300
            };

            // showBuildings is checked first, so passing true for both flags gives the building
            // set and never the regions. Passing false for both gives the tree set.
            if (showBuildings)
            {
                Button residential = new Button { Text = "Residential" };
                // Each building button wraps a one-item composition holding its building type in a
                // new BuildingCategory. The object is built inside the lambda, so every click
                // yields a fresh instance.
                residential.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new BuildingCategory
                    {
                        BuildingComposition = new BuildingComposition(new BuildingCompositionItem
                        {
                            Type = ChameleonBuildingType.Residential
                        })
                    }
                });

                Button office = new Button { Text = "Office" };
                office.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new BuildingCategory
                    {
                        BuildingComposition = new BuildingComposition(new BuildingCompositionItem
                        {
                            Type = ChameleonBuildingType.Office
                        })
                    }
                });

                Button service = new Button { Text = "Service" };
                service.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new BuildingCategory
                    {
                        BuildingComposition = new BuildingComposition(new BuildingCompositionItem
                        {
                            Type = ChameleonBuildingType.Service
                        })
                    }
                });

                // The title is set in each branch because nothing sets it earlier in the
                // constructor.
                Title = "New Building Category";
                stackLayout.Items.Add(residential);
                stackLayout.Items.Add(office);
                stackLayout.Items.Add(service);
            }
            else if (showRegions)
            {
                Button carParking = new Button { Text = "Car parking" };
                // Region categories are created with their parameterless constructors. Any
                // defaults they get come from those constructors, not from this dialog.
                carParking.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new ParkingCategory()
                });

                Button bikeParking = new Button { Text = "Bike parking" };
                bikeParking.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new BikeParkingCategory()
                });

                Button greenery = new Button { Text = "Greenery" };
                greenery.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new GreeneryCategory()
                });

                Button solarPanel = new Button { Text = "Solar panels" };
                solarPanel.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new SolarPanelCategory()
                });

                Button farm = new Button { Text = "Farms" };
                farm.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new FarmCategory()
                });

                // The buttons are added in this order, which is the top-to-bottom order the user
                // sees.
                Title = "New Region Category";
                stackLayout.Items.Add(carParking);
                stackLayout.Items.Add(bikeParking);
                stackLayout.Items.Add(greenery);
                stackLayout.Items.Add(solarPanel);
                stackLayout.Items.Add(farm);

            }
            else
            {
                Button tree = new Button { Text = "Trees" };
                tree.Click += (sender, e) => Close(new DialogCategoryResult
                {
                    DialogResult = DialogResult.Ok,
                    ChameleonCategory = new TreeCategory
                    {
                        TreeRadius = 4.5,
                        TreeCO2Consumption = ChameleonConstants.TreeCO2Comsumtion
                    }
                });

                Title = "New Tree Category";
                stackLayout.Items.Add(tree);
            }

            // The null cell absorbs the spare width, which keeps Cancel at the right edge.
            TableLayout buttonsLayout = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow( null, AbortButton )
                }
            };

            // The choice buttons sit in the first row, and the Cancel row sits below them.
            TableLayout tableLayout = new TableLayout
            {
                Padding = new Padding(5),
                Spacing = new Size(5, 5),
                Rows =
                {
                    new TableRow( stackLayout ),
                    new TableRow( buttonsLayout )
                }
            };
            Content = tableLayout;
        }
    }
}
