/*
 * Displays the error message of an object that cannot be calculated, as a single caption and
 * message row. The layout is built once in the constructor, and UpdateObjectInfo only swaps the
 * message text.
 */
#region

using System;

using Chameleon.ChameleonObjects;
using Chameleon.DataObjects.Identification;
using Chameleon.Extensions;
using Chameleon.Settings;

using Chameleon.UI.Forms;

using ChameleonRhino.UI;

using Eto.Forms;
using Eto.Drawing;

using Rhino.UI;

#endregion

namespace Chameleon.UI.Builders.ObjectSections;

public class InvalidObjectInfo : Section {
    private LocalizeStringPair m_caption;

    public override LocalizeStringPair Caption => m_caption;

    private Label _errorLabel;
    private Label _error;

    public InvalidObjectInfo() {
        m_caption = new LocalizeStringPair("ObjectCalculations", "Object Calculations");
        InitializeLayout();
    }

    private void InitializeLayout() {
        _errorLabel = UIHelpers.GetLabel("Error");
        // The message label uses the error_label style rather than the helper's plain label, so
        // the message looks different from its caption.
        _error = new Label(){ Style = "error_label" };
        
        var table =new TableLayout() {
            Spacing = new Size(15, 7),
            Padding = new Padding(0, 0, 0, 10),
            Rows = {
                new TableRow(_errorLabel, _error ),
            },
        };
        
        Content = table;
    }
    
    public void UpdateObjectInfo(InvalidObject? data) {
        // Each call overwrites the previous message.
        _error.Text = data.ErrorMessage;
    }
}
