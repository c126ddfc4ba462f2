/*
 * Builds the plug-in's page in Rhino's options dialog, showing the settings panel as its content
 * and redrawing the document's visualisations when the dialog applies. The constructor creates the
 * panel with a reference back to this page, so the sections inside it can reach the plug-in and
 * the document through the public fields. A flag set when the page is first shown means OnApply
 * recomputes only after the user has opened this page.
 */
using Chameleon.UI.ChameleonSettings.Sections;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using System.Drawing;
using EtoContainer = Eto.Forms.Container;
using EtoControl = Eto.Forms.Control;
using EtoDrawing = Eto.Drawing;

namespace Chameleon.UI
{
    public class ChameleonSettingsPage : OptionsDialogPage
    {
        public ChameleonSettingsPage(ChameleonPlugIn plugin, RhinoDoc rhinoDoc) : base("Chameleon")
        {
            Plugin = plugin;
            RhinoDoc = rhinoDoc;
            // Plugin and RhinoDoc are assigned before the panel is built because its sections
            // receive this page while they are being constructed.
            CollapsibleSectionHolder = new ChameleonSettingsPanel(this);
            NavigationTextIsBold = true;
        }
        public ChameleonPlugIn Plugin;
        public RhinoDoc RhinoDoc;
        private bool _activated;
        public override object PageControl
        {
            get { return CollapsibleSectionHolder; }
        }

        public override bool ShowApplyButton
        {
            get { return false; }
        }

        public override bool ShowDefaultsButton
        {
            get { return false; }
        }
        /// <summary>
        /// The constructor passes the English title to the base, while this property returns the
        /// localized one.
        /// </summary>
        public override string LocalPageTitle { get { return Localization.LocalizeString("Chameleon", 7); } }
        public override void OnHelp()
        {
            RhinoHelp.Show("https://docs.example/documentation");
        }

        private ChameleonSettingsPanel CollapsibleSectionHolder { get; }
        public override bool OnActivate(bool active)
        {
            if (active)
            {
                _activated = true;
                Modified = false;
            }
            return base.OnActivate(active);
        }

        public override Image PageImage
        {
            get
            {
                // A new 100x100 bitmap is drawn on each read, with white lines along rows and
                // columns 0, 50 and 99, which makes a border split into four squares.
                var b = new Bitmap(100, 100);
                for (var i = 0; i < 100; i++)
                {
                    b.SetPixel(i, 50, Color.White);
                    b.SetPixel(i, 0, Color.White);
                    b.SetPixel(i, 99, Color.White);
                    b.SetPixel(50, i, Color.White);
                    b.SetPixel(0, i, Color.White);
                    b.SetPixel(99, i, Color.White);
                }

                return b;
            }
        }
        public override bool OnApply()
        {
            // Before any activation nothing is recomputed. Once the page has been activated, each
            // apply marks all results dirty, recomputes them for this document and then redraws
            // its views.
            if (_activated)
            {
                ChameleonHandler.Instance.SetAllDirty();
                ChameleonHandler.Instance.OnChange(RhinoDoc);
                RhinoDoc.Views.Redraw();
            }

            return base.OnApply();
        }
    }
}
