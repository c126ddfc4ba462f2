/*
 * Farm category for flat areas. A valid object is measured by the shared 2D calculation and stored
 * as a Farm entry with no conduit data. Its footprint is the sector's farm-area total.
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
    public class FarmCategory : Chameleon2dCategory
    {
        public FarmCategory()
        {
            // Food production per square metre starts from the shared crop-yield constant.
            FoodProductionPerM2 = ChameleonConstants.FarmsCropYieldPerM2;
        }

        public override ChameleonObjectType Type => ChameleonObjectType.Farm;

        public double FoodProductionPerM2 { get; set; }

        public override ICategoryUiBuilder UiBuilder => new FarmUiBuilder(this);

        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                var areaCalculation = Calculate2dData(rhinoObject, sectors);
                
                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new Farm(areaCalculation, this);
                // Null replaces any earlier conduit entry, such as an error marker from a previous
                // failed check.
                plugIn.CurrentConduitData[rhinoObject.Id] = null;
            }
            
        }

        public override ChameleonCategory ShallowCopy()
        {
            return (FarmCategory) MemberwiseClone();
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            // This returns the sector-level sum, not this object's own area.
            return areaCalculation.SectorFarmsArea;
        }
    }
}
