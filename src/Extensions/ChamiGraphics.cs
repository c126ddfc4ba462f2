/*
 * Holds the plugin's shared colour palette and bold font, and provides drawing helpers for Eto
 * panels and the Rhino viewport. GetSingleBar turns a pixel width into a labelled bar, while
 * DrawTextFlag and DrawFlagBackground draw a label and a translucent box on the same plane, with
 * the box size supplied by the caller rather than measured from the text.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.Extensions
{
    public static class ChamiGraphics
    {
        /// <summary>
        /// Every colour here has alpha 255, so each is opaque; the fields are not readonly, so
        /// reassigning one changes it everywhere it is read afterwards.
        /// </summary>
        public static Color Black = Color.FromArgb(0, 0, 0, 255);
        public static Color TextColor = Color.FromArgb(46, 47, 48, 255);
        public static Color Background = Color.FromArgb(234, 236, 240, 255);
        public static Color LightGray = Color.FromArgb(225, 225, 225, 255);
        public static Color MediumGray = Color.FromArgb(205, 205, 205, 255);
        public static Color DarkGray = Color.FromArgb(185, 185, 185, 255);
        public static Color Green = Color.FromArgb(42, 157, 143, 255);
        public static Color Red = Color.FromArgb(255, 0, 0, 255);
        public static Color Warning = Color.FromArgb(255, 147, 138, 255);

        // 2D categories 
        public static Color Residential = Color.FromArgb(252, 126, 68, 255);
        public static Color Offices = Color.FromArgb(84, 150, 255, 255);
        public static Color Services = Color.FromArgb(255, 61, 145, 255);
        public static Color Buildings = Color.FromArgb(173, 41, 255, 255);
        public static Color Parkings = Color.FromArgb(21, 88, 212, 255);
        public static Color BikeParkings = Color.FromArgb(21, 199, 212, 255);
        public static Color Greenery = Color.FromArgb(45, 250, 113, 255);
        public static Color SolarPanels = Color.FromArgb(230, 197, 37, 255);
        public static Color Farms = Color.FromArgb(212, 132, 21, 255);

        // 1D categories
        public static Color Tree = Color.FromArgb(66, 153, 75, 255);

        public static Color BuildingsLight = Color.FromArgb(234, 209, 255, 255);
        public static Color ParkingsLight = Color.FromArgb(208, 221, 246, 255);
        public static Color BikeParkingsLight = Color.FromArgb(208, 243, 246, 255);
        public static Color GreeneryLight = Color.FromArgb(213, 254, 226, 255);
        public static Color SolarPanelsLight = Color.FromArgb(247, 237, 189, 255);
        public static Color FarmsLight = Color.FromArgb(242, 218, 184, 255);

        public static Color TreeLight = Color.FromArgb(198, 224, 201, 255);

        public static Color FloorSpaceIndex = Color.FromArgb(145, 199, 36, 255);
        public static Color Density = Color.FromArgb(31, 204, 140, 255);
        public static Color TotalArea = Color.FromArgb(194, 47, 137, 255);
        public static Color TotalAreaNetto = Color.FromArgb(194, 47, 66, 255);

        public static Font BoldFont = new Font(FontFamilies.Sans, 8, FontStyle.Bold, FontDecoration.None);
        /// <summary>
        /// Blends onto white using Eto's 0–1 float channels: each channel becomes (1 − A) + A ·
        /// channel, so A = 0.5 with a red of 0 gives 0.5, and A = 1 returns the colour unchanged.
        /// </summary>
        public static Color RgbaToRgb(this Color color)
        {
            var backgroundColor = Color.FromArgb(255, 255, 255, 255);
            var transparency = color.A;
            return new Color((1 - transparency) * backgroundColor.R + transparency * color.R, (1 - transparency) * backgroundColor.G + transparency * color.G, (1 - transparency) * backgroundColor.B + transparency * color.B);
        }

        /// <summary>
        /// A heading sits above a light-grey track 10 high whose coloured fill is width wide;
        /// negative widths clamp to 0 so an empty bar still lays out.
        /// </summary>
        public static StackLayout GetSingleBar(int width, Color color, StackLayout heading)
        {
            var stack = new StackLayout()
            {
                Spacing = 3,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items =
                {
                    heading
                }
            };
            stack.Items.Add(
                new StackLayout()
                {
                    Orientation = Orientation.Horizontal,
                    BackgroundColor = LightGray,
                    Height = 10,
                    Items = {    new StackLayout()
                {
                    Orientation = Orientation.Vertical,
                    BackgroundColor = color,
                    Width = Math.Max(0, width),
                    Height = 10
                }, null
                    }

                }
                );
            return stack;
        }

        /// <summary>
        /// Text is 0.65 high in Arial, neither bold nor italic, hung from its top-left corner at
        /// the plane origin.
        /// </summary>
        public static void DrawTextFlag(this DisplayPipeline display, string text, System.Drawing.Color color, Plane plane)
        {
            double scale = 0.65;
            string fontFamily = "Arial";

            display.Draw3dText(text, color, plane, scale, fontFamily, false, false, TextHorizontalAlignment.Left, TextVerticalAlignment.Top);
        }

        public static void DrawFlagBackground(this DisplayPipeline display, double flagWidth, double flagHeight, Plane flagOrientationPlane, System.Drawing.Color color)
        {
            // Calculate the vertices of the rectangle
            Vector3d yAxis = flagOrientationPlane.YAxis;
            // Y crossed with the normal yields the plane's X direction on a right-handed plane, so
            // the width runs the way the text reads.
            Vector3d xAxis = Vector3d.CrossProduct(yAxis, flagOrientationPlane.Normal);
            // The root is flagHeight below the origin along Y and one unit along −Z, offsetting
            // the box from the plane DrawTextFlag writes on.
            Point3d root = flagOrientationPlane.Origin - flagOrientationPlane.ZAxis - flagHeight * yAxis;
            Vector3d h = yAxis * (flagHeight * 1.125);
            Vector3d w = xAxis * flagWidth;
            // Half-unit padding left, right and below: with width 4 and height 2 the corners sit
            // at (−0.5, −2.5), (4.5, −2.5), (4.5, 0.25), (−0.5, 0.25) in plane X/Y, and the first
            // point repeats to close the loop.
            List<Point3d> outline = new List<Point3d> { 
                root - xAxis*0.5 - yAxis*0.5,
                root + xAxis*0.5 - yAxis*0.5 + w, 
                root + xAxis*0.5 + h + w, 
                root - xAxis*0.5 + h, 
                root - xAxis*0.5 - yAxis*0.5 
            };
            display.DrawPolyline(outline, color, 1);
            // The fill is a fixed pale colour at alpha 120 of 255; the color argument only sets
            // the outline.
            display.DrawPolygon(outline, System.Drawing.Color.FromArgb(120, 237, 245, 244), true);
        }
    }
}
