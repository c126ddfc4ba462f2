/*
 * Base panel that registers named styles: red error labels (one of them bold and centered), a
 * padded vertical panel layout, and warning and default dividers. A control takes one of these
 * styles by setting its Style property to the name, as LabelSeparator does with "default_divider".
 */
using Eto.Drawing;
using Eto.Forms;

namespace Chameleon.UI.Components
{
    public class StyledPanel : Panel
    {
        public StyledPanel()
        {
            Styles.Add<Label>("error_label", c =>
            {
                c.TextColor = Extensions.ChamiGraphics.Red;
                c.VerticalAlignment = VerticalAlignment.Top;
            });

            Styles.Add<Label>("error_label_bold_centered", c =>
            {
                c.TextColor = Extensions.ChamiGraphics.Red;
                c.TextAlignment = TextAlignment.Center;
                c.VerticalAlignment = VerticalAlignment.Top;
                c.Font = Extensions.ChamiGraphics.BoldFont;
            });

            Styles.Add<StackLayout>("panel_layout", c =>
            {
                c.Orientation = Orientation.Vertical;
                c.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                // Padding(5, 10) means 5 horizontally and 10 vertically.
                c.Padding = new Padding(5, 10);
            });

            Styles.Add<Rhino.UI.Controls.Divider>("warning_divider", c =>
            {
                c.Color = Extensions.ChamiGraphics.Warning;
                c.Padding = new Padding(0, 5);
            });

            Styles.Add<Rhino.UI.Controls.Divider>("default_divider", c =>
            {
                c.Color = Extensions.ChamiGraphics.MediumGray;
            });
        }
    }
}
