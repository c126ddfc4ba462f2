#region


using Chameleon.Extensions;

using Eto.Drawing;
using Eto.Forms;

using Rhino.DocObjects;

#endregion

namespace Chameleon.UI.Modals;

/// <summary>
/// Dialog that renames a sector both on the Rhino object and in the cached sector result.
/// </summary>
public class ChangeSectorNameModal : Dialog {
    public ChangeSectorNameModal(RhinoObject obj) {
        MinimumSize = new Size(250, 200);
        Padding = new Padding(10);
        Resizable = true;
        Title = "Set sector name";

        var textBox = new TextBox {
            Text = obj.GetChameleonName()
        };

        var setButton = new Button {
            Text = "Set name"
        };

        // Writes the name to the object first and then to the cached sector result, so the two stay in step.
        // The text is applied as typed, including an empty name.
        setButton.Click += (sender, e) => {
            obj.SetChameleonName(textBox.Text);
            ChameleonPlugIn.Instance.CurrentSectorCalculations[obj.Id].Name = textBox.Text;
            ChameleonPlugIn.Instance.SetCurrentAnalysis(ChameleonPlugIn.Instance.CurrentAnalysisResult);
            Close();
        };

        Content = new StackLayout {
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Spacing = 7,
            Items = {
                new Label { Text = "Sector name" },
                textBox,
                null,
                setButton
            }
        };
    }
}
