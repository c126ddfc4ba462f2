/*
 * Solar-panel category for flat areas. A valid object is measured by the shared 2D calculation and
 * stored as a SolarPanel entry with no conduit data. Its footprint is the sector's solar-panel
 * total.
 */
using System.Collections.Generic;
using Chameleon.DataObjects.Enums;
using Rhino.DocObjects;
using Chameleon.ChameleonObjects;
using Chameleon.DataObjects;
using Chameleon.UI.Builders.Categories;
using Chameleon.UI.ChameleonSettings;
using Eto.Forms;

namespace Chameleon.ChameleonCategories._2d
{
    public class SolarPanelCategory : Chameleon2dCategory
    {
        public SolarPanelCategory()
        {
            // Energy output per square metre starts from the shared constant and can be edited
            // afterwards.
            EnergyProductionPerM2 = ChameleonConstants.SolarPanelsOutputEnergyPerM2;
        }

        public override ChameleonObjectType Type => ChameleonObjectType.SolarPanel;

        public override ICategoryUiBuilder UiBuilder => new SolarPanelsUiBuilder(this);

        public double EnergyProductionPerM2 { get; set; }

        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                var areaCalculation = Calculate2dData(rhinoObject, sectors);
               
                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new SolarPanel(areaCalculation, this);
                // Null replaces any earlier conduit entry, so an error marker from a previous
                // failed check is not kept.
                plugIn.CurrentConduitData[rhinoObject.Id] = null;
            }
            
        }

        public override ChameleonCategory ShallowCopy()
        {
            return (SolarPanelCategory) MemberwiseClone();
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            // This returns the sector-level sum, not this object's own area.
            return areaCalculation.SectorSolarPanelsArea;
        }
    }
}
