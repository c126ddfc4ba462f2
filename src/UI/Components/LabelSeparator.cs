/*
 * Draws a text label followed by a horizontal divider line that stretches over the remaining
 * width. Text and Color pass straight through to the label and the divider.
 */
using Chameleon.Extensions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;

namespace Chameleon.UI.Components
{
    public class LabelSeparator : StyledPanel
    {
        private readonly Label m_label;
        private readonly Divider m_divider;

        public string Text
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        public Color Color
        {
            get { return m_divider.Color; }
            set { m_divider.Color = value; }
        }

        public LabelSeparator()
        {
            m_label = new Label();

            // The divider gets both the "default_divider" style and an explicit color. The Color
            // property later replaces only the color.
            m_divider = new Divider()
            {
                Color = ChamiGraphics.MediumGray,
                Style = "default_divider",
            };

            // The divider's stack item is set to expand, so it fills all the width the label does
            // not use. It sits 2 pixels from the label and is centered vertically.
            Content = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                VerticalContentAlignment = VerticalAlignment.Center,
                Spacing = 2,
                Items = {
                    m_label,
                    new StackLayoutItem(m_divider, true)
                },
            };
        }
    }
}
