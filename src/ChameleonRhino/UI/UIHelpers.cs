using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;

namespace ChameleonRhino.UI {
    public static class UIHelpers {

        /// <summary>
        /// Builds a layer picker whose items are Layer objects; keys are layer ids, so two layers
        /// with the same name stay distinct.
        /// </summary>
        public static DropDown GetLayerDropDown() {
            var dropDown = new DropDown();

            dropDown.ItemKeyBinding = Binding.Delegate<Layer, string>(o => o.Id.ToString());
            dropDown.ItemTextBinding = new PropertyBinding<string>("FullPath");
            dropDown.ItemImageBinding = Binding.Delegate<Layer, Image>(o => GetDropDownImage(o.Color.ToEto()));

            return dropDown;
        }

        /// <summary>
        /// Returns a 12x12 swatch filled with one colour; the caller owns the bitmap.
        /// </summary>
        public static Bitmap GetDropDownImage(Color color) {
            int size = 12;
            var bm = new Bitmap(size, size, PixelFormat.Format32bppRgb);
            var gr = new Graphics(bm);
            gr.Clear(color);
            gr.Flush();
            gr.Dispose();

            return bm;

        }

        /// <summary>
        /// A plain label, vertically centred beside its control.
        /// </summary>
        public static Label GetLabel(string text) {
            return new Label { Text = text, VerticalAlignment = VerticalAlignment.Center };
        }

        /// <summary>
        /// A two-state checkbox; handlers cast Checked to bool.
        /// </summary>
        public static CheckBox GetCheckbox(bool isChecked) {
            return new CheckBox { Checked = isChecked, ThreeState = false };
        }

        /// <summary>
        /// A red warning shown while the plug-in has no valid licence; the caller toggles Visible.
        /// </summary>
        public static StackLayout GetMissingLicenseLabel() {
            var layout = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch };
            layout.Items.Add(new Label { Text = "No valid licence: the analysis is off.", Style = "error_label_bold_centered" });
            return layout;
        }
    }
}
