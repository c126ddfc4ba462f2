/*
 * Lets the user edit a building composition in a dialog. The dialog works on a clone of the custom
 * composition if one is given, otherwise of the category composition. Save returns that edited
 * clone, while Cancel returns only a Cancel result. Change events raised by the clone rebuild the
 * scrollable editor and refresh a warning box that lists floor types lacking computation constants
 * in the category composition.
 */
#region

using System.Linq;
using Chameleon.DataObjects;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Eto.Drawing;

using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

#endregion

namespace Chameleon.UI.Modals;

public class CustomCompositionModal : Dialog<DialogCompositionResult> {
    private StackLayout _infoBoxLayout;

    public CustomCompositionModal(BuildingComposition categoryComposition, BuildingComposition? customComposition, ColorScheme colorScheme) {
        _infoBoxLayout = new StackLayout {
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Spacing = 10
        };
        
        Padding = new Padding(5);
        Title = "Custom building composition";
        WindowStyle = WindowStyle.Default;
        Resizable = true;
        MinimumSize = new Size(325, 350);

        var initialComposition = customComposition ?? categoryComposition;
        var result = (BuildingComposition) initialComposition.Clone();
        
        DefaultButton = new Button { Text = "Save" };
        // Save hands back the same instance the editor has been changing, so every edit made in
        // the dialog is included.
        DefaultButton.Click += (sender, e) => Close(new DialogCompositionResult { DialogResult = DialogResult.Ok, Composition = result });

        AbortButton = new Button { Text = "Cancel" };
        // Cancel sets no Composition, so callers need to check DialogResult before reading it.
        AbortButton.Click += (sender, e) => Close(new DialogCompositionResult { DialogResult = DialogResult.Cancel });

        var buttonLayout = new TableLayout {
            Padding = new Padding(5, 10, 5, 5),
            Spacing = new Size(5, 5),
            Rows = {
                new TableRow {
                    Cells = {
                        null,
                        DefaultButton,
                        AbortButton
                    }
                }
            }
        };

        var layout = new StackLayout {
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Spacing = 10,
            Items = {
                new StackLayoutItem(new Scrollable { Border = BorderType.None, Content = result.GetCompositionLayout(colorScheme, false) }, true),
                _infoBoxLayout,
                buttonLayout
            }
        };

        // Fills the info box for the starting state, before any change event has fired.
        UpdateInfoLabel(categoryComposition, customComposition);

        // A full composition change rebuilds the editor inside the first stack item, so
        // layout.Items[0] must stay the Scrollable. A type-only change just refreshes the warning.
        result.CompositionChanged += newComposition => {
            ((Scrollable)layout.Items[0].Control).Content = newComposition.GetCompositionLayout(colorScheme, false);
            UpdateInfoLabel(categoryComposition, newComposition);
        };

        result.CompositionTypeChanged += newComposition => {
            UpdateInfoLabel(categoryComposition, newComposition);
        };

        Content = layout;
    }

    /// <summary>
    /// Clears the box and adds the warning between two warning-coloured dividers only when the
    /// compositions differ in floor types, otherwise leaving the box empty. For example, two
    /// differing types are listed as their ToString names joined by a comma and a space.
    /// </summary>
    private void UpdateInfoLabel(BuildingComposition categoryComposition, BuildingComposition customComposition) {
        _infoBoxLayout.Items.Clear();

        var typesDiff = categoryComposition.GetDifferentCompositionItemTypes(customComposition);

        if (typesDiff.Count != 0) {
            var typesString = string.Join(", ", typesDiff.Select(o => o.ToString()));

            _infoBoxLayout.Items.Add(new Divider { Color = ChamiGraphics.Warning });
            _infoBoxLayout.Items.Add(new Label { Text = $"Category does not have computation constants for {typesString} floors set. Chameleon tools will use default computation constants for calculations" });
            _infoBoxLayout.Items.Add(new Divider { Color = ChamiGraphics.Warning });
        }
    }
}
