/*
 * Builds and draws the text flags shown over objects in the viewport. Object results are turned
 * into text grouped by function or by category and cached per result object. PrintText then draws
 * the text: it sizes a flag from the text, orients a plane toward the camera, draws a translucent
 * background and puts the text on that plane. Sector results draw only their error text. The two
 * caches are static and shared by every caller, so once a result's text is cached, later calls
 * return that same text.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Chameleon.MainCalculator.ObjectFunctions;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Chameleon.Conduits
{
    public static class ConduitExtensions
    {
        /// <summary>
        /// Flag text per result object for grouping by category; GetConduitFlagData fills it on
        /// first request.
        /// </summary>
        private static Dictionary<MainCalculator.ObjectCalculationResult, string> _byCategoryCache = new Dictionary<MainCalculator.ObjectCalculationResult, string>();
        /// <summary>
        /// Flag text per result object for grouping by function; GetConduitFlagData fills it on
        /// first request.
        /// </summary>
        private static Dictionary<MainCalculator.ObjectCalculationResult, string> _byFunctionCache = new Dictionary<MainCalculator.ObjectCalculationResult, string>();
        /// <summary>
        /// Produces one indented line. For example, name "Parks" gives two spaces, "Parks: ", the
        /// value's number string and a newline.
        /// </summary>
        private static string GetExpressionString(string name, double value)
        {
            return $"  {name}: {value.ToNumberString()}\n";
        }

        /// <summary>
        /// Returns one block: the name on its own line, then an area line labelled "Floor area" for
        /// Building dimension and "Area" otherwise, then one line per calculation in dictionary
        /// order. Every line ends in "\n", so the block ends with a newline.
        /// </summary>
        private static string GetPartialResult(string name, ObjectDimension dimension, FunctionCalculations functionCalculations)
        {
            var result = name + "\n";
            result += GetExpressionString(dimension == ObjectDimension.Building ? "Floor area" : "Area", functionCalculations.Area);

            foreach (var calc in functionCalculations.Calculations)
            {
                result += GetExpressionString(calc.Key.Name, calc.Value);
            }

            return result;
        }


        /// <summary>
        /// An invalid result returns its error message. Otherwise this returns the cached text for
        /// the chosen grouping, building it first on a cache miss. Each block already ends with a
        /// newline and blocks are joined with "\n", so an empty line separates them.
        /// </summary>
        private static string GetConduitFlagData(MainCalculator.ObjectCalculationResult calculations, bool aggregateByFunction)
        {
            if (!calculations.IsValid)
                return calculations.Error;

            var aggregatedResults = new AggregatedCategoryResults();
            aggregatedResults.AddToResults(calculations);


            if (aggregateByFunction && !_byFunctionCache.ContainsKey(calculations))
            {
                // The Buildings function entry is left out of the flag.
                var outputGroupedByFunction = aggregatedResults.FunctionResults.Where(o => o.Key != MainCalculator.ObjectFunctions.ObjectFunction.BuildingsFunction)
                .Select(o => GetPartialResult(o.Key.Name, o.Key.Type, o.Value));
                
                var textOfByFunction = string.Join("\n", outputGroupedByFunction);
                _byFunctionCache[calculations] = textOfByFunction;
            }

            if (!aggregateByFunction && !_byCategoryCache.ContainsKey(calculations))
            {
                // The Buildings category is left out too; the area label follows the category's
                // function type.
                var outputGroupedByCategory = aggregatedResults.CategoryResults.Where(o => o.Key != MainCalculator.ObjectCategories.SimpleCategory.BuildingsCategory)
                .Select(o => GetPartialResult(o.Key.Name, o.Key.ObjectFunction.Type, o.Value));
                
                var textOfByCategory = string.Join("\n", outputGroupedByCategory);
                _byCategoryCache[calculations] = textOfByCategory;
            }


            // The branch above has just ensured the chosen cache holds this key, so the lookup
            // cannot miss.
            return aggregateByFunction ? _byFunctionCache[calculations] : _byCategoryCache[calculations];
        }


        public static void PrintObjectCalculations(this DisplayPipeline display, MainCalculator.ObjectCalculationResult calculations, bool aggregateByFunction)
        {
            // The anchor sits 3 units above the object's top. For a center Z of 10 and height 6, Z
            // = 10 + 3 + 3 = 16.
            Point3d textLocation = new Point3d(calculations.CenterPoint.X, calculations.CenterPoint.Y, calculations.CenterPoint.Z + calculations.OriginalObjectHeight/2 + 3);
            var textOutput = GetConduitFlagData(calculations, aggregateByFunction);

            // Valid results outline the flag in the layer colour; invalid ones use red.
            display.PrintText(textOutput, textLocation, calculations.IsValid ? calculations.LayerColor : Color.Red);
        }


        public static void PrintSectorCalculations(this DisplayPipeline display, MainCalculator.SectorCalculationResult sectorCalculations)
        {
            // Valid sector results draw nothing; only an error flag ever appears.
            if (sectorCalculations.IsValid)
                return;

            Point3d textLocation = new Point3d(sectorCalculations.CenterPoint.X, sectorCalculations.CenterPoint.Y, sectorCalculations.CenterPoint.Z + sectorCalculations.OriginalObjectHeight / 2 + 3);

            display.PrintText(sectorCalculations.Error, textLocation, Color.Red);

        }

        /// <summary>
        /// Width is 0.45 per character of the longest line and height is one unit per line: 5 lines
        /// with the longest at 20 characters give 9 by 5. A trailing newline yields an empty last
        /// line, which still counts toward the height.
        /// </summary>
        private static void PrintText(this DisplayPipeline display, string text, Point3d location, Color color)
        {

            string[] lines = text.Split('\n');
            int maxLength = 0;

            // Split always returns at least one element, so Max has input even for an empty
            // string.
            var longestLineLength = lines.Max(o => o.Length);
            if (longestLineLength > maxLength)
                maxLength = longestLineLength;


            var flagWidth = maxLength * 0.45;
            var flagHeight = lines.Length;
            // The background and the text are both placed on this plane, which keeps them aligned.
            var plane = display.FindPlaneOrientedToCamera(location, flagWidth, flagHeight);



            display.DrawFlagBackground(
                flagWidth,
                flagHeight,
                plane,
                color);

            // Text is always black; the colour argument only sets the outline.
            display.DrawTextFlag(text, Color.Black, plane);
        }



        /// <summary>
        /// Returns a plane whose X axis runs across the screen and whose Y axis follows the
        /// camera's up direction. Its origin is moved half the width left and the full height up
        /// from the anchor, so the flag is centred over the anchor and rests above it.
        /// </summary>
        public static Plane FindPlaneOrientedToCamera(this DisplayPipeline display, Point3d flagLocation, double width, double height)
        {
            // Find and normalize the view direction vector.
            Point3d cameraLocation = display.Viewport.CameraLocation;
            Vector3d upVector = display.Viewport.CameraUp;
            // A zero up vector falls back to world Z so the cross product below has a direction.
            if (upVector.IsZero)
                upVector = Vector3d.ZAxis;

            upVector.Unitize();

            Vector3d viewDir = new Vector3d(
                flagLocation.X - cameraLocation.X,
                flagLocation.Y - cameraLocation.Y,
                flagLocation.Z - cameraLocation.Z);
            viewDir.Unitize();

            // The cross product of the view direction and up gives the sideways screen axis.
            var leftRightDirection = Vector3d.CrossProduct(viewDir, upVector);
            leftRightDirection.Unitize();

            Plane plane = new Plane(flagLocation, leftRightDirection, upVector);
            plane.Translate(-leftRightDirection * width / 2);
            plane.Translate(upVector * height);

            return plane;
        }

        public static void DrawTextFlag(this DisplayPipeline display, string text, Color color, Plane plane)
        {
            // Fixed text height; left/top alignment makes the text run right and down from the
            // plane origin.
            double height = 0.65;
            string fontFace = "Arial";

            display.Draw3dText(text, color, plane, height, fontFace, false, false, Rhino.DocObjects.TextHorizontalAlignment.Left, Rhino.DocObjects.TextVerticalAlignment.Top);
        }

        /// <summary>
        /// Draws a closed outline in the given colour, then fills the same shape with a light
        /// colour at alpha 120.
        /// </summary>
        public static void DrawFlagBackground(this DisplayPipeline display, double flagWidth, double flagHeight, Plane flagOrientationPlane, Color color)
        {
            var plane = flagOrientationPlane;
            var top = plane.YAxis;
            // For an orthonormal plane, YAxis × Normal equals the plane's X axis, the direction
            // the text runs.
            var left = Vector3d.CrossProduct(top, plane.Normal);

            // By the cross products above, the normal points back toward the camera. One unit
            // along −ZAxis therefore puts the panel behind the text, and moving down by flagHeight
            // reaches the bottom line.
            var origin = plane.Origin - plane.ZAxis - top * flagHeight;
            var verticalMove = top * (flagHeight + 0.75);
            var horizontalMove = left * flagWidth;

            // The corners add a 0.5 margin. Relative to the plane origin, the panel spans
            // −(height+0.5) to +0.75 vertically and −0.5 to width+0.5 horizontally. The first
            // point is repeated to close the shape.
            var flagPolyLine = new List<Point3d>
            {
                origin - left * 0.5 - top * 0.5,
                origin + left * 0.5 - top * 0.5 + horizontalMove,
                origin + left * 0.5 + verticalMove + horizontalMove,
                origin - left * 0.5 + verticalMove,
                origin - left * 0.5 - top * 0.5
            };

            display.DrawPolyline(flagPolyLine, color, 1);
            display.DrawPolygon(flagPolyLine, Color.FromArgb(120, 237, 245, 244), true);
        }

    }
}
