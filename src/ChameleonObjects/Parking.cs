/*
 * Converts a parking surface into parking places. The category's underground flag decides whether
 * the area and count go to the underground pair or the above-ground pair. The count is the area
 * divided by the category's parking ratio. Aggregate adds both pairs to the sector, and the flag
 * shows their sums.
 */
using Rhino.Display;
using Rhino.UI.Controls;
using Chameleon.ChameleonCategories._2d;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.Builders.ObjectSections;
using Rhino.DocObjects;
using System.Drawing;

namespace Chameleon.ChameleonObjects
{
    public class Parking : ChameleonObject
    {
        #region Section controls

        /// <summary>
        /// One static panel serves all parking objects and is refilled from the current one before
        /// it is shown.
        /// </summary>
        private static ParkingObjectInfo _parkingObjectInfo = new ParkingObjectInfo();

        #endregion

        public Parking(ObjectCalculationResult data, ParkingCategory category) : base(data, category)
        {
            // Only one pair is set and the other keeps its default of zero, which is why Aggregate
            // and the flag can add both pairs without checking the flag again. For example, 250 m2
            // at 25 m2 per place gives 10 places.
            if (category.UnderGround)
            {
                ParkingsUndergroundArea = data.Area;
                ParkingsUndergroundCount = data.Area / category.ParkingRatio;
            }
            else
            {
                ParkingsAbovegroundArea = data.Area;
                ParkingsAbovegroundCount = data.Area / category.ParkingRatio;
            }
        }

        public double ParkingsAbovegroundArea { get; }
        public double ParkingsAbovegroundCount { get; }
        public double ParkingsUndergroundArea { get; }
        public double ParkingsUndergroundCount { get; }

        /// <summary>
        /// Equals whichever count was set, because the other one is zero.
        /// </summary>
        public double ParkingSpots => ParkingsAbovegroundCount + ParkingsUndergroundCount;

        public override void Aggreagate(AreaCalculations result)
        {
            result.SectorParkingsAbovegroundArea += ParkingsAbovegroundArea;
            result.SectorParkingsAbovegroundCount += ParkingsAbovegroundCount;
            result.SectorParkingsUndergroundArea += ParkingsUndergroundArea;
            result.SectorParkingsUndergroundCount += ParkingsUndergroundCount;
        }

        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            _parkingObjectInfo.UpdateObjectInfo(this);

            holder.Add(_parkingObjectInfo);
        }

        public override void UpdateInfoSection()
        {
            _parkingObjectInfo.UpdateObjectInfo(this);
        }

        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
            int flagWidth = 11;
            const double flagHeight = 1.5;

            var plane = Utils.FindPlaneOrientedToCamera(display, ObjectInfoConduitLocation, flagWidth, flagHeight);
            ChamiGraphics.DrawFlagBackground(display, flagWidth, flagHeight, plane, color);

            string text =
                "Parking lot area: " + Utils.ToAreaString(ParkingsAbovegroundArea + ParkingsUndergroundArea) + "\n" +
                "Car parking places: " + Utils.ToRoundedNumberString(ParkingsAbovegroundCount + ParkingsUndergroundCount);
            ChamiGraphics.DrawTextFlag(display, text, Color.Black, plane);
        }
    }
}
