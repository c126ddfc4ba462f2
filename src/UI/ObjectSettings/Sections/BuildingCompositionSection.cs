/*
 * Shows a building's composition in the object settings and lets the user replace or reset the
 * object's custom composition. SetCompositionInfo builds the section's whole content each time it
 * is called. Its button handlers call it again after a change, so the display follows the
 * composition stored on the object. Each change is written to the Rhino object and followed by a
 * recalculation of that object through the plug-in. A warning block is added when the category
 * lacks computation constants for some floor types.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.Extensions;
using Chameleon.UI.Modals;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Linq;

namespace Chameleon.UI.ObjectSettings.Sections
{
    public class BuildingCompositionSection : Section
    {
        private LocalizeStringPair m_caption;

        public override LocalizeStringPair Caption => m_caption;

        public BuildingCompositionSection()
        {
            m_caption = new LocalizeStringPair(nameof(BuildingCompositionSection), "Building Composition");
        }

        public void SetCompositionInfo(BuildingComposition categoryComposition, BuildingComposition customComposition, ColorScheme colorScheme, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            // A custom composition takes precedence over the category's. The reset button is
            // disabled exactly when no custom composition is set.
            BuildingComposition composition = customComposition ?? categoryComposition;

            var isResetEnabled = customComposition != null;

            var editButton = new Button { Text = "Edit" };
            var useCategoryCompositionButton = new Button
            {
                Text = "Use category composition",
                Enabled = isResetEnabled,
            };

            editButton.Click += (sender, e) =>
            {
                CustomCompositionModal modal = new CustomCompositionModal(categoryComposition, customComposition, colorScheme);
                DialogCompositionResult result = modal.ShowModal(RhinoEtoApp.MainWindow);

                // If the user cancels or the modal returns null, the object is left unchanged.
                if (result?.DialogResult == Eto.Forms.DialogResult.Ok)
                {
                    // A result equal to the category composition is not stored as custom. The
                    // custom value is cleared to null instead, so the object follows its category
                    // again.
                    if (categoryComposition.Equals(result.Composition))
                    {
                        MessageBox.Show("Composition is equal to object's category composition.", "Compositions are equal");

                        rhinoObject.SetCustomBuildingComposition(null);
                        plugIn.RecalculateObject(rhinoObject.Id);
                        SetCompositionInfo(categoryComposition, null, colorScheme, rhinoObject, plugIn);
                        useCategoryCompositionButton.Enabled = false;
                    }
                    else
                    {
                        // The edited composition is stored on the object before the recalculation,
                        // so the recalculation uses it.
                        rhinoObject.SetCustomBuildingComposition(result.Composition);
                        plugIn.RecalculateObject(rhinoObject.Id);

                        SetCompositionInfo(categoryComposition, result.Composition, colorScheme, rhinoObject, plugIn);
                    }
                }
            };

            useCategoryCompositionButton.Click += (sender, e) =>
            {
                // Reset asks for confirmation first. Only OK clears the custom composition,
                // rebuilds the content and recalculates.
                var result = MessageBox.Show("Are you sure you want to delete custom building composition?", "Use category composition?", MessageBoxButtons.OKCancel, MessageBoxType.Warning);
                if (result == Eto.Forms.DialogResult.Ok)
                {
                    rhinoObject.SetCustomBuildingComposition(null);
                    SetCompositionInfo(categoryComposition, null, colorScheme, rhinoObject, plugIn);
                    useCategoryCompositionButton.Enabled = false;

                    plugIn.RecalculateObject(rhinoObject.Id);
                }
            };

            var panelLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Spacing = 10,
                Padding = new Padding(3, 7),
                Items =
                {
                    new StackLayout
                    {
                        // In this row, the leading null item acts as a spacer that pushes both
                        // buttons to the right edge.
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Items =
                        {
                            null,
                            useCategoryCompositionButton,
                            editButton,
                        }
                    },
                    composition.GetReadonlyInfo(colorScheme)
                }
            };

            // The item types returned for the category and custom compositions are joined with
            // commas into the warning text. An empty result adds no warning.
            var differentFloors = categoryComposition.GetDifferentCompositionItemTypes(customComposition);

            if (differentFloors.Count > 0)
            {
                var items = string.Join(", ", differentFloors.Select(o => o.ToString()));

                // The warning block is added below the composition info without expanding, framed
                // by two warning dividers.
                panelLayout.Items.Add(new StackLayoutItem(new StackLayout
                {
                    Orientation = Orientation.Vertical,
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Padding = new Padding(0, 10, 0, 0),
                    Spacing = 10,
                    Items =
                    {
                        new Divider
                        {
                            Style = "warning_divider",
                            Color = ChamiGraphics.Warning
                        },
                        new Label
                        {
                            Text = $"Category does not have computation constants for {items} floors set. Chameleon tools will use default computation constants for calculations",
                        },
                        new Divider
                        {
                            Style = "warning_divider",
                            Color = ChamiGraphics.Warning
                        }
                    }
                }, false));
            }

            // Assigning Content replaces the buttons and layout built by any earlier call.
            Content = panelLayout;
        }
    }
}
