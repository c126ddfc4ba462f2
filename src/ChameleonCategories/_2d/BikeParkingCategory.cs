/*
 * Bike-parking category for flat areas. A valid object is measured by the shared 2D calculation
 * and stored as a BikeParking entry with no conduit data. Its footprint is read from the sector's
 * bike-parking total.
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
    public class BikeParkingCategory : Chameleon2dCategory
    {
        public BikeParkingCategory()
        {
            // The ratio starts from the shared constant and can be changed afterwards.
            BikeParkingRatio = ChameleonConstants.BikeParkingsRatio;
        }

        public override ChameleonObjectType Type => ChameleonObjectType.BikeParking;

        public double BikeParkingRatio { get; set; }

        public override ICategoryUiBuilder UiBuilder => new BikeParkingUiBuilder(this);

        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                var areaCalculation = Calculate2dData(rhinoObject, sectors);

                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new BikeParking(areaCalculation, this);
                // Assigning null replaces any earlier conduit entry for this object, such as an
                // error marker left by a previous invalid calculation.
                plugIn.CurrentConduitData[rhinoObject.Id] = null;
            }
            
        }

        public override ChameleonCategory ShallowCopy()
        {
            return (BikeParkingCategory) MemberwiseClone();
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            // This returns the sector-level total, not this object's own area.
            return areaCalculation.SectorBikeParkingsArea;
        }
    }
}
