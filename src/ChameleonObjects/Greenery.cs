/*
 * Counts the green share of a surface. GreeneryArea is the object's area scaled by the category's
 * area ratio, and only that share goes into the sector's greenery total. The flag shows both the
 * full area and the green area.
 */
using System;
using System.Drawing;
using Chameleon.ChameleonCategories._2d;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.Builders.ObjectSections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI.Controls;

namespace Chameleon.ChameleonObjects
{
    public class Greenery : ChameleonObject
    {
        #region Section controls

        /// <summary>
        /// One static panel serves every greenery object and is refilled from the current one
        /// whenever it is shown.
        /// </summary>
        private static GreeneryObjectInfo _greeneryObjectInfo = new GreeneryObjectInfo();
        #endregion

        public Greenery(ObjectCalculationResult data, GreeneryCategory category) : base(data, category)
        {
            // For example, a 400 m2 object with a ratio of 0.5 counts 200 m2 of greenery.
            GreeneryArea = data.Area * category.AreaRatio;
        }

        public double GreeneryArea { get; }

        public override void Aggreagate(AreaCalculations result)
        {
            result.SectorGreeneryArea += GreeneryArea;
        }
        
        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            _greeneryObjectInfo.UpdateObjectInfo(this);

            holder.Add(_greeneryObjectInfo);
        }

        public override void UpdateInfoSection()
        {
            _greeneryObjectInfo.UpdateObjectInfo(this);
        }

        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
            int flagWidth = 11;
            const double flagHeight = 1.5;

            var plane = Utils.FindPlaneOrientedToCamera(display, ObjectInfoConduitLocation, flagWidth, flagHeight);
            ChamiGraphics.DrawFlagBackground(display, flagWidth, flagHeight, plane, color);

            string text =
                "Object area: " + Utils.ToAreaString(Area) + "\n" +
                "Greenery area: " + Utils.ToAreaString(GreeneryArea);
            ChamiGraphics.DrawTextFlag(display, text, Color.Black, plane);
        }
    }
}
