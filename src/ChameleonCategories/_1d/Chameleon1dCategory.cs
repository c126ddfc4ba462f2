/*
 * Base for point categories. Only Rhino point objects pass the check. The point's location sets
 * both the label position and the sector, and these categories report no 2D footprint.
 */
using Chameleon.DataObjects.Enums;
using Rhino.DocObjects;
using Chameleon.DataObjects;
using Rhino.Geometry;
using System.Collections.Generic;

namespace Chameleon.ChameleonCategories._1d
{
    public abstract class Chameleon1dCategory : ChameleonCategory
    {
        protected override bool CheckObject(RhinoObject obj, ChameleonCategory objCategory, List<RhinoObject> sectors)
        {
            // Any other object type is recorded as invalid, with its type named in the reason, and
            // false tells the caller to skip the calculation.
            if(obj.ObjectType == ObjectType.Point)
                return true;
            CreateInvalidObject(obj, sectors, objCategory, $"Object type ({obj.ObjectType}) is not a point");
            return false;
        }

        protected ObjectCalculationResult Calculate1dData(RhinoObject rhinoObject, List<RhinoObject> sectors)
        {
            var areaCalculation = new ObjectCalculationResult();
            // The cast relies on CheckObject having accepted a point. Area is not set here; only
            // the location and the sector are filled in.
            var point = ((Point)rhinoObject.Geometry).Location;
            var sectorId = Calculator.ComputePointSectorIndex(point, sectors);
            
            areaCalculation.ObjectInfoConduitLocation = point;
            areaCalculation.SectorId = sectorId;
            return areaCalculation;
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            return 0;
        }
    }
}
