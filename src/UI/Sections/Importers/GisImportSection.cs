/*
 * Collapsible section with a single Import GIS button that opens a modal import-to-layer dialog
 * for the document given at construction.
 */
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Chameleon.Commands;
using System;
using Rhino.UI.Controls;
using Chameleon.DataObjects;
using Eto.Drawing;
using Chameleon.UI.Modals;

namespace Chameleon.UI.Sections.Importers
{
  public class GisImportSection : Section
  {
    private LocalizeStringPair caption;
    private RhinoDoc _rhinoDoc;
    public override LocalizeStringPair Caption
    {
      get
      {
        return caption;
      }
    }

    public GisImportSection(RhinoDoc doc)
    {
      _rhinoDoc = doc;
      caption = new LocalizeStringPair("Import", "Import");
      InitializeLayout();
    }
    private void InitializeLayout()
    {
      var importGisButton = new Button { Text = "Import GIS" };
      importGisButton.Click += importGis_Click;
      // The single-row layout uses the base class padding of 10 and a fixed spacing of 15 by 10.
      var gisImportLayout = new TableLayout();
      gisImportLayout.Padding = m_table_padding;
      gisImportLayout.Spacing = new Size(15, 10);
      gisImportLayout.Rows.Add(new TableRow(importGisButton));
      Content = gisImportLayout;
    }

    private void importGis_Click(object sender, EventArgs e)
    {
      ImportToLayerModal modal = new ImportToLayerModal(_rhinoDoc);
      // ShowModal blocks until the dialog closes; the dialog is owned by Rhino's main window.
      modal.ShowModal(RhinoEtoApp.MainWindow);
    }
  }
}
