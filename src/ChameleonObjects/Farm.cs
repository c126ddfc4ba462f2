/*
 * Models a farm surface. Its food output is the object's area times the category's production per
 * square metre. Both figures are added to the sector's farm totals and shown in a small two-line
 * viewport flag.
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
    public class Farm : ChameleonObject
    {
        #region Section controls

        /// <summary>
        /// Static, so all farms share one panel; it is refilled from the current farm before it is
        /// added.
        /// </summary>
        private static FarmObjectInfo _farmObjectInfo = new FarmObjectInfo();

        #endregion

        public Farm(ObjectCalculationResult data, FarmCategory category) : base(data, category)
        {
            FarmArea = data.Area;
            // For example, 200 m2 at 3 kg per m2 gives 600, which the flag labels as kg per year.
            FarmFoodProduction = data.Area * category.FoodProductionPerM2;
        }

        public double FarmArea { get; }
        public double FarmFoodProduction { get; }

        public override void Aggreagate(AreaCalculations result)
        {
            result.SectorFarmsArea += FarmArea;
            result.SectorFarmFoodProduction += FarmFoodProduction;
        }

        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            _farmObjectInfo.UpdateObjectInfo(this);

            holder.Add(_farmObjectInfo);
        }

        public override void UpdateInfoSection()
        {
            _farmObjectInfo.UpdateObjectInfo(this);
        }

        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
            int flagWidth = 11;
            // The flag is sized 11 by 1.5 for the two text lines below.
            const double flagHeight = 1.5;

            var plane = Utils.FindPlaneOrientedToCamera(display, ObjectInfoConduitLocation, flagWidth, flagHeight);
            ChamiGraphics.DrawFlagBackground(display, flagWidth, flagHeight, plane, color);

            string text =
                "Farm area: " + Utils.ToAreaString(FarmArea) + "\n" +
                "Food : " + Utils.ToNumberString(FarmFoodProduction) + "[kg/year]";
            ChamiGraphics.DrawTextFlag(display, text, Color.Black, plane);
        }
    }
}
