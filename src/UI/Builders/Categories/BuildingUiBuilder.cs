/*
 * Builds the Eto controls for a building category, in two forms: a read-only summary and an
 * editable settings panel. Every editable stepper is two-way bound to a property of the single
 * `_category` instance, so edits write straight into the category. The editable panel listens to
 * the category's building composition. When the composition is replaced, its layout is rebuilt in
 * place. When the composition or its type changes, the residential, offices and services constants
 * groups are shown or hidden. `InsertCategorySections` must run before the visibility check,
 * because that is where the three group fields are assigned.
 */
using Chameleon.ChameleonCategories._3d;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Chameleon.UI.ChameleonSettings.Sections;
using Chameleon.UI.Components;
using ChameleonRhino.UI;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI.Controls;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.UI.Builders.Categories
{
    public class BuildingUiBuilder : ICategoryUiBuilder
    {
        /// <summary>
        /// The one category that every control built here reads from or binds to; it is set once by
        /// the constructor.
        /// </summary>
        private BuildingCategory _category;


        /// <summary>
        /// Null until `InsertCategorySections` assigns them. `CheckConstantsSectionsVisibility`
        /// dereferences all three, so it must not run before that method has run.
        /// </summary>
        private StackLayout _residentialConstants;
        private StackLayout _officesConstants;
        private StackLayout _servicesConstants;

        public BuildingUiBuilder(BuildingCategory category)
        {
            _category = category;
        }

        /// <summary>
        /// Read-only view. The common readonly table gets two extra rows. That table and the
        /// composition summary are placed side by side. The building constants go into a
        /// collapsible holder below them.
        /// </summary>
        public void InsertCategoryReadonlySections(StackLayout layout, Dictionary<System.Guid, Layer> layers)
        {
            var commonCategoryData = UIHelpers.GetBasicSettingsReadonlyLayout();
            UIHelpers.SetReadOnlyCategory(commonCategoryData, _category, layers);
            // `ToNumberString` formats the stored value for display; nothing shown here can be
            // edited.
            commonCategoryData.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Investment per m²" }),
                new TableCell(new Label { Text = _category.InvestmentPerM2.ToNumberString() })));


            commonCategoryData.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Profit per netto m²" }),
                new TableCell(new Label { Text = _category.ProfitPerNettoM2.ToNumberString() })));


            // The composition block is added to this horizontal stack later on, so it ends up
            // after the table and the null entry.
            var categoryData = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Spacing = 30,
                Items = { commonCategoryData, null },
            };

            var composition = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Padding = new Padding(0, 7, 3, 0),
                Spacing = 2,
            };

            composition.Items.Add(new Label { Text = "Buildings composition:"} );
            // Passing the category's colour scheme lets the summary use the same colours as the
            // editable composition layout.
            composition.Items.Add(_category.BuildingComposition.GetReadonlyInfo(_category.ColorScheme));
            categoryData.Items.Add(composition);

            layout.Items.Add(categoryData);

            var generalConstantsCollapsibleContainer = new EtoCollapsibleSectionHolder();
            var generalConstantsSection = new BuildingsConstantsSection(_category);
            generalConstantsCollapsibleContainer.Add(generalConstantsSection);

            // This relies on the holder's internal shape: its Content must be a `Scrollable`
            // wrapping a `StackLayout`, and that layout's first item must carry a
            // `CollapsibleSectionContainerHandler`. If that shape differs, the casts or the index
            // throw at runtime.
            var sectionHandler = (CollapsibleSectionContainerHandler)((StackLayout)((Scrollable)generalConstantsCollapsibleContainer.Content).Content).Items[0].Control.Handler;
            sectionHandler.Divider.Color = Extensions.ChamiGraphics.LightGray;
            layout.Items.Add(new StackLayoutItem { Control = generalConstantsCollapsibleContainer });
        }

        /// <summary>
        /// Editable view. The layout is filled in a fixed order: the settings table, then the
        /// composition layout, then the constants groups. The composition handler below depends on
        /// that order.
        /// </summary>
        public void InsertCategorySections(StackLayout layout, CategoriesSection section)
        {
            
            // The binding pushes stepper edits into `InvestmentPerM2`. `MinValue = 0` keeps the
            // investment non-negative.
            var investmentPerM2 = new NumericStepper { Increment = 100, DecimalPlaces = 1, MinValue = 0 }
                                   .Bind(o => o.Value, _category, c => c.InvestmentPerM2);

            // No `MinValue` is set here, unlike the investment stepper, so the income value is not
            // held to a lower bound by this control.
            var profitPerNettoM2 = new NumericStepper { Increment = 100, DecimalPlaces = 1 }
                                    .Bind(o => o.Value, _category, c => c.ProfitPerNettoM2);

            var tableLayout = UIHelpers.GetBasicSettingsLayout();
            // Adds the rows every category shares. The two building-specific rows are appended
            // after them.
            UIHelpers.InsertCommonCategoryFields(tableLayout, _category, section);

            tableLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Investment per gross m²" }),
                new TableCell(investmentPerM2)));

            tableLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Income per net m²" }),
                new TableCell(profitPerNettoM2)));

            layout.Items.Add(tableLayout);

            // Assuming `layout` is empty on entry, this becomes item 1, after the table at item 0.
            var compositionLayout = _category.BuildingComposition.GetCompositionLayout(_category.ColorScheme, true);
            layout.Items.Add(compositionLayout);

            // Each time the composition is replaced, the control at index 1 is swapped for a
            // freshly built layout of the new composition. The constants groups are then
            // rechecked, because the set of building types may have changed. If `layout` already
            // held items when passed in, index 1 would point at some other control.
            _category.BuildingComposition.CompositionChanged += (newComposition) =>
            {
                // The lambda captures `layout`, so the swap happens in the same container this
                // method filled.
                layout.Items[1] = newComposition.GetCompositionLayout(_category.ColorScheme, true);
                
                CheckConstantsSectionsVisibility();
            };

            // A type change does not replace the layout; it only affects which constants groups
            // apply.
            _category.BuildingComposition.CompositionTypeChanged += (comp) => CheckConstantsSectionsVisibility();

            // All three groups are built regardless of composition. Which ones are shown is
            // decided by visibility only, so hiding and reshowing keeps their bindings.
            _residentialConstants = GetResidentialConstantSettingsLayout();
            _officesConstants = GetOfficesConstantSettingsLayout();
            _servicesConstants = GetServicesConstantSettingsLayout();

            var constantsLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Spacing = 7,
                Items = { _residentialConstants, _officesConstants, _servicesConstants }
            };

            // Sets the starting visibility, so groups whose type is absent from the composition
            // start hidden.
            CheckConstantsSectionsVisibility();

            layout.Items.Add(constantsLayout);
        }




        /// <summary>
        /// A group is visible when its type is the default item's type or appears in any
        /// composition item. For example, default Residential with items [Office] shows residential
        /// and offices and hides services. An empty item list shows only the default type's group.
        /// </summary>
        private void CheckConstantsSectionsVisibility()
        {
            _residentialConstants.Visible = _category.BuildingComposition.DefaultCompositionItem.Type == ChameleonBuildingType.Residential ||
                    _category.BuildingComposition.CompositionItems.Any(o => o.Type == ChameleonBuildingType.Residential);

            _officesConstants.Visible = _category.BuildingComposition.DefaultCompositionItem.Type == ChameleonBuildingType.Office ||
                    _category.BuildingComposition.CompositionItems.Any(o => o.Type == ChameleonBuildingType.Office);

            _servicesConstants.Visible = _category.BuildingComposition.DefaultCompositionItem.Type == ChameleonBuildingType.Service ||
                    _category.BuildingComposition.CompositionItems.Any(o => o.Type == ChameleonBuildingType.Service);
        }


        /// <summary>
        /// Seven residential steppers, each bound to one residential property of the category, are
        /// laid out under a "Residential constants" separator.
        /// </summary>
        private StackLayout GetResidentialConstantSettingsLayout()
        {
            // Rezidence

            var nSResHeight = new NumericStepper { MinValue = 1, DecimalPlaces = 2, Increment = 0.1 }
                                .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialFloorHeight);

            // The net-to-gross area ratio is limited to 0.1–1 with three decimals, so, for
            // example, 0.850 can be entered but 0 cannot.
            var nSResNFloorRatio = new NumericStepper { MinValue = 0.1, MaxValue = 1, DecimalPlaces = 3, Increment = 0.1 }
                                    .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialNettoAreaRatio);

            var nSResAreaPerFlat = new NumericStepper { MinValue = 1, DecimalPlaces = 1, Increment = 1 }
                                    .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialAreaPerFlat);

            var nSResTenantsPerFlat = new NumericStepper { MinValue = 1, DecimalPlaces = 2, Increment = 0.1 }
                                       .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialTenantsPerFlat);

            // Car and bike parking per flat have a floor of 0.1, so zero parking cannot be entered
            // through these controls.
            var nSResCarsPerFlat = new NumericStepper { MinValue = 0.1, DecimalPlaces = 2, Increment = 0.1 }
                                    .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialCarsPerFlat);

            var nSResBikesPerFlat = new NumericStepper { MinValue = 0.1, DecimalPlaces = 2, Increment = 0.1 }
                                     .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialBikesPerFlat);

            // This is the only residential ratio allowed to reach 0, within the range 0–1.
            var nsStudentsResRatio = new NumericStepper { MinValue = 0.0, MaxValue = 1, DecimalPlaces = 2, Increment = 0.1 }
                                      .Bind(ns => ns.Value, _category, rfh => rfh.ResidentialStudentsRatio);

            // The outer vertical stack holds the separator and then the value table.
            var constantsLayout = GetConstantsLayout();

            var generalConstantsLayout = GetConstantsValuesLayout();
            // Each row has three cells: label, an empty middle cell, and the bound stepper. All
            // three constants groups use this same shape.
            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Residential floor height" }),
                new TableCell(null),
                new TableCell(nSResHeight)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Net floor area ratio" }),
                new TableCell(null),
                new TableCell(nSResNFloorRatio)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Average apartment area" }),
                new TableCell(null),
                new TableCell(nSResAreaPerFlat)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Tenants per apartment" }),
                new TableCell(null),
                new TableCell(nSResTenantsPerFlat)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Car parking places per flat" }),
                new TableCell(null),
                new TableCell(nSResCarsPerFlat)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Bike parking places per flat" }),
                new TableCell(null),
                new TableCell(nSResBikesPerFlat)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Students per residents ratio" }),
                new TableCell(null),
                new TableCell(nsStudentsResRatio)));

            // The separator titles the group. Because it sits inside the returned stack, hiding
            // the stack also hides the title.
            constantsLayout.Items.Add(new LabelSeparator {  Text = "Residential constants"});
            constantsLayout.Items.Add(generalConstantsLayout);

            return constantsLayout;
        }

        /// <summary>
        /// Five offices steppers with the same ranges as the services group. Parking is given per
        /// 1000 m² rather than per flat.
        /// </summary>
        private StackLayout GetOfficesConstantSettingsLayout()
        {
            var nsOfficeFloorHeight = new NumericStepper { MinValue = 1, DecimalPlaces = 2, Increment = 0.1 }
                                       .Bind(ns => ns.Value, _category, rfh => rfh.OfficeFloorHeight);

            var nsOfficesFloorRatio = new NumericStepper { MinValue = 0.1, MaxValue = 1, DecimalPlaces = 3, Increment = 0.1 }
                                       .Bind(ns => ns.Value, _category, rfh => rfh.OfficesNettoAreaRatio);

            // Area per worker steps by whole units but keeps two decimals, and has a minimum of 1.
            var nsOfficesAreaPerWorker = new NumericStepper { MinValue = 1, DecimalPlaces = 2, Increment = 1 }
                                          .Bind(ns => ns.Value, _category, rfh => rfh.OfficesM2PerPerson);

            // Parking is entered as places per 1000 m² of area, with a floor of 0.1.
            var nsOfficesCarsPer1000m = new NumericStepper { MinValue = 0.1, DecimalPlaces = 2, Increment = 0.1 }
                                         .Bind(ns => ns.Value, _category, rfh => rfh.OfficesCarsPer1000m2);

            var nsOfficesBikesPer1000m = new NumericStepper { MinValue = 0.1, DecimalPlaces = 2, Increment = 0.1 }
                                          .Bind(ns => ns.Value, _category, rfh => rfh.OfficesBikesPer1000m2);

            var officesConstantsLayout = GetConstantsLayout();

            var generalConstantsLayout = GetConstantsValuesLayout();
            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Offices floor height" }),
                new TableCell(null),
                new TableCell(nsOfficeFloorHeight)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Offices net floor area ratio" }),
                new TableCell(null),
                new TableCell(nsOfficesFloorRatio)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Area per worker" }),
                new TableCell(null),
                new TableCell(nsOfficesAreaPerWorker)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Car parking places per 1000m²" }),
                new TableCell(null),
                new TableCell(nsOfficesCarsPer1000m)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Bike parking places per 1000m²" }),
                new TableCell(null),
                new TableCell(nsOfficesBikesPer1000m)));

            officesConstantsLayout.Items.Add(new LabelSeparator { Text = "Offices constants" });
            officesConstantsLayout.Items.Add(generalConstantsLayout);

            return officesConstantsLayout;
        }


        /// <summary>
        /// Mirrors the offices group field for field but binds to the `Service*` properties. A
        /// change to one of these two groups's ranges is not carried over to the other.
        /// </summary>
        private StackLayout GetServicesConstantSettingsLayout()
        {
            var nsServiceFloorHeight = new NumericStepper { MinValue = 1, DecimalPlaces = 2, Increment = 0.1 }
                                       .Bind(ns => ns.Value, _category, rfh => rfh.ServiceFloorHeight);

            // The services net area ratio is limited to 0.1–1 with three decimals, as in the other
            // two groups.
            var nsServicesFloorRatio = new NumericStepper { MinValue = 0.1, MaxValue = 1, DecimalPlaces = 3, Increment = 0.1 }
                                        .Bind(ns => ns.Value, _category, rfh => rfh.ServicesNettoAreaRatio);

            var nsServicesAreaPerWorker = new NumericStepper { MinValue = 1, DecimalPlaces = 2, Increment = 1 }
                                           .Bind(ns => ns.Value, _category, rfh => rfh.ServicesM2PerPerson);

            var nsServicesCarsPer1000m = new NumericStepper { MinValue = 0.1, DecimalPlaces = 2, Increment = 0.1 }
                                          .Bind(ns => ns.Value, _category, rfh => rfh.ServicesCarsPer1000m2);

            var nsServicesBikesPer1000m = new NumericStepper { MinValue = 0.1, DecimalPlaces = 2, Increment = 0.1 }
                                           .Bind(ns => ns.Value, _category, rfh => rfh.ServicesBikesPer1000m2);

            var servicesConstantsLayout = GetConstantsLayout();

            var generalConstantsLayout = GetConstantsValuesLayout();
            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Services floor height" }),
                new TableCell(null),
                new TableCell(nsServiceFloorHeight)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Services net floor area ratio" }),
                new TableCell(null),
                new TableCell(nsServicesFloorRatio)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Area per worker" }),
                new TableCell(null),
                new TableCell(nsServicesAreaPerWorker)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Car parking places per 1000m²" }),
                new TableCell(null),
                new TableCell(nsServicesCarsPer1000m)));

            generalConstantsLayout.Rows.Add(new TableRow(
                new TableCell(new Label { Text = "Bike parking places per 1000m²" }),
                new TableCell(null),
                new TableCell(nsServicesBikesPer1000m)));

            servicesConstantsLayout.Items.Add(new LabelSeparator { Text = "Services constants" });
            servicesConstantsLayout.Items.Add(generalConstantsLayout);

            return servicesConstantsLayout;
        }


        /// <summary>
        /// Returns a new stack on each call. Each constants group needs its own container, because
        /// an Eto control can belong to only one parent.
        /// </summary>
        private StackLayout GetConstantsLayout()
        {
            return new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Spacing = 5,
            };
        }

        /// <summary>
        /// Returns a new table on each call, with 10 px horizontal and 3 px vertical spacing
        /// between cells. All three groups therefore share the same spacing.
        /// </summary>
        private TableLayout GetConstantsValuesLayout()
        {
            return new TableLayout
            {
                Spacing = new Size(10, 3),
                Padding = new Padding(5, 1)
            };
        }



    }
}
