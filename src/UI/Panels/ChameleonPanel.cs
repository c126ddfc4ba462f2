/*
 * Hosts the plugin's main Rhino panel: a license warning above a holder of sections for panels,
 * conduit, export and GIS import. The warning's visibility follows the plugin's license state
 * through LicenseChanged, which is subscribed in the constructor and unsubscribed on UnLoad. The
 * Rhino document is looked up from its runtime serial number and passed to the GIS import section.
 */
#region

using System;

using Chameleon.UI.Sections.Importers;
using Chameleon.UI.ViewSettings;
using Chameleon.UI.ViewSettings.Sections;

using Eto.Forms;

using Rhino;
using Rhino.UI.Controls;

using ChameleonRhino.UI;

#endregion

namespace Chameleon.UI.Panels;

[System.Runtime.InteropServices.Guid("5b2184b1-7dca-43bf-9d1b-6a5ce2c82649")]
public class ChameleonPanel : Components.StyledPanel {
    private RhinoDoc _rhinoDoc;
    private StackLayout _errorLabelLayout = UIHelpers.GetMissingLicenseLabel();

    public ChameleonPanel(uint documentRuntimeSerialNumber) {
        ChameleonPlugIn.Instance.LicenseChanged += Instance_LicenseChanged;

        // Set once here because the event only reports later changes.
        _errorLabelLayout.Visible = !ChameleonPlugIn.Instance.HasValidLicense;

        _rhinoDoc = RhinoDoc.FromRuntimeSerialNumber(documentRuntimeSerialNumber);

        UnLoad += ChameleonPanel_UnLoad;

        InitializeComponents();
    }

    private void ChameleonPanel_UnLoad(object? sender, EventArgs e) {
        ChameleonPlugIn.Instance.LicenseChanged -= Instance_LicenseChanged;
    }

    private void Instance_LicenseChanged() {
        _errorLabelLayout.Visible = !ChameleonPlugIn.Instance.HasValidLicense;
    }

    private void InitializeComponents() {
        var collapsibleHolder = new EtoCollapsibleSectionHolder();

        collapsibleHolder.Add(new ChameleonPanelsSection());
        collapsibleHolder.Add(new ConduitSection());
        collapsibleHolder.Add(new ExportSection());
        collapsibleHolder.Add(new GisImportSection(_rhinoDoc));

        var layout = new StackLayout { Style = "panel_layout" };

        layout.Items.Add(_errorLabelLayout);
        // The section holder expands to fill the height left below the warning.
        layout.Items.Add(new StackLayoutItem(collapsibleHolder, true));

        Content = layout;
    }
}
