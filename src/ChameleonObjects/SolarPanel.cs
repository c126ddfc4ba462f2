/*
 * Models a solar panel surface. Its yearly energy output is its area times the category's
 * production per square metre. Both figures are added to the sector totals, and a two-line flag
 * shows them in the viewport.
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
    public class SolarPanel : ChameleonObject
    {
        #region Section controls

        /// <summary>
        /// Static, so every solar panel shares one panel control, refilled from the current object
        /// each time it is shown.
        /// </summary>
        private static SolarPanelObjectInfo _solarPanelObjectInfo = new SolarPanelObjectInfo();

        #endregion

        public SolarPanel(ObjectCalculationResult data, SolarPanelCategory category) : base(data, category)
        {
            SolarPanelsArea = data.Area;
            // For example, 50 m2 at 150 per m2 gives 7500, which the flag labels as kWh per year.
            SolarPanelsOutputEnergy = data.Area * category.EnergyProductionPerM2;
        }

        public double SolarPanelsArea { get; }
        public double SolarPanelsOutputEnergy { get; }

        public override void Aggreagate(AreaCalculations result)
        {
            result.SectorSolarPanelsArea += SolarPanelsArea;
            result.SectorSolarPanelsEnergyProduction += SolarPanelsOutputEnergy;
        }

        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            _solarPanelObjectInfo.UpdateObjectInfo(this);

            holder.Add(_solarPanelObjectInfo);
        }

        public override void UpdateInfoSection()
        {
            _solarPanelObjectInfo.UpdateObjectInfo(this);
        }

        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
            int flagWidth = 11;
            // The flag is sized 11 by 1.5 for the two text lines below.
            const double flagHeight = 1.5;

            var plane = Utils.FindPlaneOrientedToCamera(display, ObjectInfoConduitLocation, flagWidth, flagHeight);
            ChamiGraphics.DrawFlagBackground(display, flagWidth, flagHeight, plane, color);

            string text =
                "Solar panel area: " + Utils.ToAreaString(SolarPanelsArea) + "\n" +
                "Generates: " + Utils.ToNumberString(SolarPanelsOutputEnergy) + "kWh/year";
            ChamiGraphics.DrawTextFlag(display, text, Color.Black, plane);
        }
    }
}
