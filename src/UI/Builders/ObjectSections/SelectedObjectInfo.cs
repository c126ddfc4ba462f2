/*
 * Shows general info for the current selection and rebuilds its whole content each time
 * ResetContent is called with the selected Rhino objects. It looks the single selected object up
 * in the plugin's current calculations. Zoning objects get their sector name and a button that
 * opens a rename dialog, while other objects get their category, type and owning sector.
 * UpdateValues later refreshes only the sector label made by the latest ResetContent, without
 * rebuilding the layout.
 */
using System;
using System.Collections.Generic;

using Rhino.UI;
using Eto.Forms;
using Eto.Drawing;
using Rhino.DocObjects;
using ChameleonRhino.UI;
using Chameleon.ChameleonObjects;
using Chameleon.Extensions;
using Chameleon.UI.Modals;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class SelectedObjectInfo : Section
    {
        public SelectedObjectInfo()
        {
            m_caption = new LocalizeStringPair("SelectedObject", "Selected Object Info");

            // Passing null starts the section in the "No object selected" state before any
            // selection is known.
            ResetContent(null);

            this.Padding = new Padding(0, 0, 0, 9);
        }

        LocalizeStringPair m_caption;
        public override LocalizeStringPair Caption => m_caption;

        /// <summary>
        /// Recreated on every ResetContent, so UpdateValues writes to the newest label.
        /// </summary>
        Label _objectSector;

        private void SetErrorLayout(string message)
        {
            Content = new StackLayout
            {
                Items = { new StackLayoutItem(UIHelpers.GetLabel(message)) }
            };
        }

        public void ResetContent(List<RhinoObject> selectedObjects)
        {
            var plugin = ChameleonPlugIn.Instance;
            
            _objectSector = Section.GetLabel("");

            // Exactly one object is needed. Null shows the no-selection message, and an empty list
            // also falls into this branch and shows the multiple-objects message.
            if (selectedObjects == null || selectedObjects.Count != 1)
            {
                SetErrorLayout(selectedObjects == null ? "No object selected" : "Multiple objects selected");
                return;
            }

            var selectedObject = selectedObjects[0];
            // A null result means the object has no entry among the plugin's current calculations.
            var data = plugin.GetCurrentCalculation(selectedObject.Id);

            if (data is null)
            {
                SetErrorLayout("Selected does not belong to Chameleon");
                return;
            }

            var table = new TableLayout { Spacing = new Size(15, 7) };

            var mainLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Spacing = 7,
                Items = { table }
            };

            // Only valid zoning objects are treated as sectors. An invalid zoning object falls to
            // the else branch and shows its category and type but no sector row.
            if (data.Category.Type == ChameleonGlobal.CategoryType.Zoning && !data.IsInvalid)
            {
                var sector = (Sector)data;
                var sectorNameLabel = Section.GetLabel(sector.SectorName);

                table.Rows.Add(new TableRow(Section.GetLabel("Object type"), null, Section.GetLabel(data.Category.Type.ToString())));
                table.Rows.Add(new TableRow(Section.GetLabel("Sector name"), null, sectorNameLabel));

                var setSectorNameButton = Section.GetButton("Set sector name");
                // After the modal closes, the label is re-read from the object's Chameleon name,
                // so a rename shows without rebuilding the section.
                setSectorNameButton.Click += (object sender, EventArgs e) =>
                {
                    var changeNameModal = new ChangeSectorNameModal(selectedObject);
                    changeNameModal.ShowModal(RhinoEtoApp.MainWindow);
                    sectorNameLabel.Text = selectedObject.GetChameleonName();
                };
                mainLayout.Items.Add(new StackLayoutItem(setSectorNameButton, false));
            }
            else
            {
                table.Rows.Add(new TableRow(Section.GetLabel("Object category"), null, Section.GetLabel(data.Category.Name)));
                table.Rows.Add(new TableRow(Section.GetLabel("Object type"), null, Section.GetLabel(data.Category.Type.ToString())));

                if (data.Category.Type != ChameleonGlobal.CategoryType.Zoning)
                {
                    if (data.SectorId == Guid.Empty)
                    {
                        _objectSector.Text = "Not in a sector";
                        _objectSector.TextColor = ChamiGraphics.Red;
                        table.Rows.Add(new TableRow(Section.GetLabel("Object sector"), null, _objectSector));
                    }
                    else
                    {
                        // SectorId is the key of the owning sector within
                        // CurrentObjectCalculations.
                        var correspondingSector = plugin.CurrentObjectCalculations[data.SectorId] as Sector;
                        _objectSector.Text = correspondingSector.SectorName;
                        table.Rows.Add(new TableRow(Section.GetLabel("Object sector"), null, _objectSector));
                    }
                }
            }

            Content = mainLayout;
        }

        public void UpdateValues(ChameleonObject data)
        {
            // An empty SectorId marks an object that is outside every sector and is shown in red.
            // Otherwise the colour is set back to the normal text colour, so a label turned red
            // earlier does not stay red after the object joins a sector.
            if (data.SectorId == Guid.Empty)
            {
                _objectSector.Text = "Not in a sector";
                _objectSector.TextColor = ChamiGraphics.Red;
            }
            else
            {
                var sector = ChameleonPlugIn.Instance.CurrentObjectCalculations[data.SectorId] as Sector;
                _objectSector.Text = sector.SectorName;
                _objectSector.TextColor = ChamiGraphics.TextColor;
            }
        }
    }
}
