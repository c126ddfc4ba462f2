/*
 * Extension helpers for Excel sheet formatting, invariant-culture number strings and a
 * camera-facing plane in a Rhino display. The Excel helpers shade one row across a number of
 * sector columns, the string helpers share two format patterns, and the plane helper builds its
 * axes from the viewport camera.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Globalization;

namespace Chameleon.Extensions
{
    static class Utils
    {
        public static void SetGradientFormatting(this Microsoft.Office.Interop.Excel.Worksheet ws, int row, int sectors)
        {
            // The row is shifted by one for Excel's 1-based cells, and the range spans columns 3
            // to 2+sectors, so sectors=4 covers C through F.
            Microsoft.Office.Interop.Excel.Range range = ws.Range[ws.Cells[row + 1, 3], ws.Cells[row + 1, 2 + sectors]];
            Microsoft.Office.Interop.Excel.ColorScale cs = range.FormatConditions.AddColorScale(2);
            cs.ColorScaleCriteria[1].FormatColor.Color = ColorTranslator.ToOle(Color.Cyan);
            cs.ColorScaleCriteria[2].FormatColor.Color = ColorTranslator.ToOle(Color.DarkSeaGreen);
        }

        public static void SetSubHeadingFormatting(this Microsoft.Office.Interop.Excel.Worksheet ws, int row, int sectors, Color color)
        {
            // Starts at column 1, so the heading also covers the two columns before the sector
            // columns.
            Microsoft.Office.Interop.Excel.Range range = ws.Range[ws.Cells[row + 1, 1], ws.Cells[row + 1, 2 + sectors]];
            range.Interior.Color = ColorTranslator.ToOle(color);
            range.Font.Bold = true;
        }

        /// <summary>
        /// Gives thousands separators and two decimals, so 1234.5 becomes "1,234.50".
        /// </summary>
        static readonly string _numFormat = "{0:#,0.00}";
        static readonly string _numFormatInt = "{0:#,0}";
        static string FormatDouble(double value)
        {
            return string.Format(CultureInfo.InvariantCulture, _numFormat, value);
        }

        public static string ToRoundedNumberString(this double d)
        {
            // Math.Round rounds midpoints to even by default, so 2.5 becomes "2" and 3.5 becomes
            // "4".
            return ((int)Math.Round(d)).ToNumberString();
        }

        public static string ToAreaString(this double d)
        {
            return string.Format(CultureInfo.InvariantCulture, _numFormat, d) + "m²";
        }

        public static string ToDistanceString(this double d)
        {
            return string.Format(CultureInfo.InvariantCulture, _numFormat, d) + "m";
        }

        public static string ToNumberString(this double? d)
        {
            if (!d.HasValue) return "-";
            return FormatDouble(d.Value);
        }

        public static string ToNumberString(this int i)
        {
            return string.Format(CultureInfo.InvariantCulture, _numFormatInt, i);
        }

        public static string ToFormattedStringPrecise(this double d)
        {
            return FormatDouble(d);
        }

        public static Plane FindPlaneOrientedToCamera(this DisplayPipeline display, Point3d flagLocation, double width, double height)
        {
            Point3d cameraLocation = display.Viewport.CameraLocation;
            Vector3d cameraUp = display.Viewport.CameraUp;

            // A zero up vector falls back to world Z.
            if (cameraUp.IsZero) cameraUp = Vector3d.ZAxis;
            cameraUp.Unitize();

            Vector3d flagDir = new Vector3d(flagLocation.X - cameraLocation.X, flagLocation.Y - cameraLocation.Y, flagLocation.Z - cameraLocation.Z);
            flagDir.Unitize();

            Vector3d right = Vector3d.CrossProduct(flagDir, cameraUp);
            right.Unitize();

            Plane plane = new Plane(flagLocation, right, cameraUp);

            // Moves the origin left by half the width and up by the full height, so a width-wide
            // span from the origin is centred on flagLocation and sits above it.
            plane.Translate(-right * width / 2.0);
            plane.Translate(cameraUp * height);

            return plane;
        }
    }
}
