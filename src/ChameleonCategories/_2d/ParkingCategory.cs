/*
 * Parking category for flat areas. A valid object is measured by the shared 2D calculation and
 * stored as a Parking entry with no conduit data. Its footprint is the sector's parking-area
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
    public class ParkingCategory : Chameleon2dCategory
    {
        public ParkingCategory()
        {
            // The ratio starts from the shared constant. Parking is above ground unless
            // UnderGround is set later.
            ParkingRatio = ChameleonConstants.ParkingsRatio;
            UnderGround = false;
        }

        public override ChameleonObjectType Type => ChameleonObjectType.Parking;

        public double ParkingRatio { get; set; }

        public bool UnderGround { get; set; }

        public override ICategoryUiBuilder UiBuilder => new ParkingUiBuilder(this);

        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                var areaCalculation = Calculate2dData(rhinoObject, sectors);
                
                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new Parking(areaCalculation, this);
                // Null replaces any earlier conduit entry, so an error marker from a previous
                // failed check is not kept.
                plugIn.CurrentConduitData[rhinoObject.Id] = null;
            }
            
        }

        public override ChameleonCategory ShallowCopy()
        {
            return (ParkingCategory) MemberwiseClone();
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            // This returns the sector-level sum, not this object's own area.
            return areaCalculation.SectorParkingsArea;
        }
    }
}
