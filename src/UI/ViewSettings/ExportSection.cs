/*
 * View settings section with a button that brings up Excel and a checkbox for opening Excel on
 * load. The constructor creates the controls from the plug-in's current settings, lays them out,
 * and only then attaches the handlers. Because of that order, setting the checkbox's starting
 * state does not write back to the settings.
 */
using Chameleon.UI;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;

namespace Chameleon.UI.ViewSettings
{
    public class ExportSection : Section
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

        private Label _openExcelOnLoadLabel;
        private CheckBox _openExcelOnLoad;

        private Button _openExcelButton;

        public ExportSection()
        {
            _plugin = ChameleonPlugIn.Instance;

            m_caption = new LocalizeStringPair(nameof(ExportSection), "Detail view & Export");

            InitializeComponents();
            InitializeLayout();

            RegisterControlEvents();
        }

        private void InitializeComponents()
        {
            _openExcelOnLoadLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Open Excel on load");
            // The checkbox starts from the stored OpenExcelOnLoad value.
            _openExcelOnLoad = ChameleonRhino.UI.UIHelpers.GetCheckbox(_plugin.PlugInSettingsHandler.OpenExcelOnLoad);

            _openExcelButton = new Button
            {
                Text = "Open Excel",
            };
        }

        private void InitializeLayout()
        {
            // The null between the label and the checkbox is a spacer, which keeps the label at
            // the left and the checkbox at the right.
            var excel_load = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Spacing = 15,
                Items =
                {
                    new StackLayoutItem(_openExcelOnLoadLabel),
                    null,
                    new StackLayoutItem(_openExcelOnLoad)
                }
            };

            var layout = new StackLayout
            {
                Padding = 10,
                Spacing = 15,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    _openExcelButton,
                    excel_load
                }
            };

            Content = layout;
        }

        private void RegisterControlEvents()
        {
            _openExcelButton.Click += _openExcelButton_Click;
            _openExcelOnLoad.CheckedChanged += _openExcelOnLoad_CheckedChanged;
        }

        /// <summary>
        /// Shows the exporter's Excel app, then runs a command through the Rhino command line with
        /// echo turned off.
        /// </summary>
        private void _openExcelButton_Click(object sender, EventArgs e)
        {
            _plugin.Exporter.ShowExcelApp();
            Rhino.RhinoApp.RunScript("_-chameleonpenexcel", false);
        }

        private void _openExcelOnLoad_CheckedChanged(object sender, EventArgs e)
        {
            // Each toggle is written to the settings handler immediately, with no apply step.
            _plugin.PlugInSettingsHandler.OpenExcelOnLoad = (bool)((CheckBox)sender).Checked;
        }

    }
}
