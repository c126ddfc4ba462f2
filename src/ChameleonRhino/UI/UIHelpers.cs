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

            return bm;

        }
    }
}
