/*
 * Shared checking and measuring for flat-area categories. CheckObject accepts closed planar
 * curves, planar surfaces, and breps that are a single surface or have exactly one loop; anything
 * else is recorded as invalid. Calculate2dData then gets the ground area and sector through
 * Calculator and lifts the label above the area's middle point.
 */
using System.Collections.Generic;
using Chameleon.DataObjects;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Chameleon.ChameleonCategories._2d
{
    public abstract class Chameleon2dCategory : ChameleonCategory
    {
        protected override bool CheckObject(RhinoObject obj, ChameleonCategory objCategory, List<RhinoObject> sectors)
        {
            if (obj.ObjectType == ObjectType.Curve)
            {
                var curve = (Curve) obj.Geometry;
                // Planarity is tested with a 0.001 tolerance. An open or non-planar curve is
                // recorded as invalid and then reaches the final return false.
                if (curve.IsClosed && curve.IsPlanar(0.001)) return true;

                CreateInvalidObject(obj, sectors, objCategory, $"Curves must be closed and plannar");
            }
            else if (obj.ObjectType == ObjectType.Surface)
            {
                var surface = (Surface) obj.Geometry;
                if (surface.IsPlanar(0.001)) return true;
                
                CreateInvalidObject(obj, sectors, objCategory, $"Surfaces must be plannar");
            }
            else if (obj.ObjectType == ObjectType.Brep)
            {
                var brep = (Brep) obj.Geometry;
                // A brep with exactly one loop passes even if it is not a single surface. Any
                // other brep is recorded with the reason "Invalid mesh".
                if (brep.IsSurface || brep.Loops.Count == 1) return true;
                
                CreateInvalidObject(obj, sectors, objCategory, $"Invalid mesh");
            }
            else
            {
                CreateInvalidObject(obj, sectors, objCategory, $"Object type ({obj.ObjectType}) is not compatible with 2D categories");
            }

            // Every branch that recorded an invalid object ends here, so the caller writes nothing
            // more.
            return false;
        }

        /// <summary>
        /// Breps and surfaces are measured as a list containing one brep. Curves, the other accepted
        /// type, are cast to Curve here.
        /// </summary>
        protected ObjectCalculationResult Calculate2dData(RhinoObject rhinoObject, List<RhinoObject> sectors)
        {
            var areaCalculation = new ObjectCalculationResult();
            GroundAreaData groundData;
            if (rhinoObject.ObjectType == ObjectType.Brep || rhinoObject.ObjectType == ObjectType.Surface)
            {
                groundData = Calculator.ComputeGroundArea(new List<Brep>{Brep.TryConvertBrep(rhinoObject.Geometry)}, sectors);
            }
            else
            {
                groundData = Calculator.ComputeGroundArea((Curve)rhinoObject.Geometry, sectors);
            }

            
            areaCalculation.Area = groundData.Area;
            // The label sits one unit above the middle point; a middle point at z 0 gives z 1.
            // Sector and area come straight from the ground data.
            areaCalculation.ObjectInfoConduitLocation = new Point3d(groundData.MiddlePoint.X, groundData.MiddlePoint.Y, groundData.MiddlePoint.Z + 1);
            areaCalculation.SectorId = groundData.SectorId;
            return areaCalculation;
        }
    }
}
