/*
 * Creates display toggles and an opacity slider from the plug-in's current settings, lays them out
 * as a label-and-control table, and then connects the handlers. The floors, object info, errors
 * and opacity settings live on PlugInSettingsHandler, and changing them triggers a plug-in redraw.
 * The trees toggle writes to ViewSettingsHandler instead and does not redraw.
 */
using Chameleon.UI;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;

namespace Chameleon.UI.ViewSettings.Sections
{
    /// <summary>
    /// Toggles for each overlay plus an opacity slider. Every change is written straight to
    /// the plug-in's settings handlers, with no apply step.
    /// </summary>
    public class ConduitSection : Section
    {
        private ChameleonPlugIn _plugin;

        public override LocalizeStringPair Caption
        {
            get { return m_caption; }
        }
        public override int SectionHeight
        {
            get { return Content.Height; } // Implemented in InitializeLayout()
        }

        private LocalizeStringPair m_caption;

        private Label _displayFloorsLabel;
        private CheckBox _displayFloors;

        private Label _displayTreesLabel;
        private CheckBox _displayTrees;

        private Label _displayObjectInfoVisualisationLabel;
        private CheckBox _displayObjectInfoVisualisation;

        private Label _displayErrorsLabel;
        private CheckBox _displayErrors;

        private Label _floorOpacityLabel;
        private Slider _floorOpacity;

        public ConduitSection()
        {
            // Must be set before InitializeComponents, which reads each control's starting value
            // from the plug-in settings.
            _plugin = ChameleonPlugIn.Instance;

            m_caption = new LocalizeStringPair(nameof(ConduitSection), "Visualizations");

            InitializeComponents();
            InitializeLayout();

            RegisterControlEvents();
        }

        private void InitializeComponents()
        {
            _displayFloorsLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Display floors");
            _displayFloors = ChameleonRhino.UI.UIHelpers.GetCheckbox(_plugin.PlugInSettingsHandler.DisplayFloors);

            _displayTreesLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Display trees");
            _displayTrees = ChameleonRhino.UI.UIHelpers.GetCheckbox(_plugin.ViewSettingsHandler.DisplayTrees);

            _displayObjectInfoVisualisationLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Display object info");
            _displayObjectInfoVisualisation = ChameleonRhino.UI.UIHelpers.GetCheckbox(_plugin.PlugInSettingsHandler.DisplayObjectInfo);

            _displayErrorsLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Display errors");
            _displayErrors = ChameleonRhino.UI.UIHelpers.GetCheckbox(_plugin.PlugInSettingsHandler.DisplayErrors);

            _floorOpacityLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Visualization opacity");
            // The slider starts at the stored opacity cast to an integer and runs from 0 to 100
            // with a tick every 10. Snapping is off, so any whole value in between can be chosen.
            _floorOpacity = new Slider()
            {
                Value = (int)_plugin.PlugInSettingsHandler.FloorOpacity,
                MinValue = 0,
                MaxValue = 100,
                SnapToTick = false,
                TickFrequency = 10
            };
        }

        private void InitializeLayout()
        {
            // Each row puts the label in the first column and the control in the third, with an
            // empty cell between them.
            var layout = new TableLayout
            {
                Padding = 10,
                Spacing = new Eto.Drawing.Size(15, 10),
                Rows =
                {
                    new TableRow(_displayFloorsLabel, null, _displayFloors),
                    new TableRow(_displayTreesLabel, null, _displayTrees),
                    new TableRow(_displayObjectInfoVisualisationLabel, null, _displayObjectInfoVisualisation),
                    new TableRow(_displayErrorsLabel, null, _displayErrors),
                    new TableRow(_floorOpacityLabel, null, _floorOpacity)
                }
            };


            Content = layout;
        }

        private void RegisterControlEvents()
        {
            // Handlers are attached after the controls receive their starting values, so building
            // the section causes no setting writes or redraws.
            _displayFloors.CheckedChanged += DisplayFloors_CheckedChanged;
            _displayTrees.CheckedChanged += _displayTrees_CheckedChanged;
            _displayObjectInfoVisualisation.CheckedChanged += _displayObjectInfoVisualisation_CheckedChanged;
            _displayErrors.CheckedChanged += _displayErrors_CheckedChanged;
            _floorOpacity.ValueChanged += _floorOpacity_ValueChanged;
        }

        private void _displayErrors_CheckedChanged(object sender, EventArgs e)
        {
            // A checkbox with no Checked value (indeterminate) is stored as true. The same rule
            // applies to the other toggles.
            _plugin.PlugInSettingsHandler.DisplayErrors = (((CheckBox)sender).Checked.HasValue) ? (bool)((CheckBox)sender).Checked : true;
            _plugin.Redraw(false);
        }

        private void _displayObjectInfoVisualisation_CheckedChanged(object sender, EventArgs e)
        {
            _plugin.PlugInSettingsHandler.DisplayObjectInfo = (((CheckBox)sender).Checked.HasValue) ? (bool)((CheckBox)sender).Checked : true;
            _plugin.Redraw(false);
        }

        private void _displayTrees_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the other toggles, this one does not call Redraw, so the view is not
            // repainted by this change.
            _plugin.ViewSettingsHandler.DisplayTrees = (((CheckBox)sender).Checked.HasValue) ? (bool)((CheckBox)sender).Checked : true;
        }

        private void DisplayFloors_CheckedChanged(object sender, EventArgs e)
        {
            _plugin.PlugInSettingsHandler.DisplayFloors = (((CheckBox)sender).Checked.HasValue) ? (bool)((CheckBox)sender).Checked : true;
            _plugin.Redraw(false);
        }

        private void _floorOpacity_ValueChanged(object sender, EventArgs e)
        {
            // The slider's whole value from 0 to 100 is stored as the opacity, and the views are
            // redrawn immediately.
            _plugin.PlugInSettingsHandler.FloorOpacity = ((Slider)sender).Value;
            _plugin.Redraw(false);
        }
    }
}
