/*
 * Rhino geometry helpers for floor analysis. A floor outline is sliced from a Brep, extrusion or
 * mesh with a plane, and the curves are turned into planar Breps. Area mass properties of those
 * Breps give the floor area and centroid. The centroid, or a given centre, is then tested against
 * sector curves to find the containing sector. The return and parameter types chain in the order
 * ParseFloor, GetFloorShape, ComputeGroundArea.
 */
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Chameleon
{
    public static class Calculator
    {
        public static System.Guid ComputePointSectorIndex(Point3d point, List<RhinoObject> sectors)
        {
            for (int i = 0; i < sectors.Count; i++)
            {
                // Containment is tested in the world XY plane with tolerance 0.001; each sector's
                // geometry must be a Curve or the cast throws.
                var containment = ((Curve)sectors[i].Geometry).Contains(point, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)), 0.001);

                // Points on a boundary count as inside, and where sectors overlap the first match
                // in list order wins.
                if (containment == PointContainment.Inside || containment == PointContainment.Coincident)
                {
                    return sectors[i].Id;
                }
            }
            return System.Guid.Empty;
        }
        
        public static GroundAreaData ComputeGroundArea(Curve floor, List<RhinoObject> sectors)
        {
            var result = new GroundAreaData();
            var mass = AreaMassProperties.Compute(floor);
            // Compute returns null when no area can be computed, and the result is then returned
            // without area, centroid or sector.
            if (mass != null)
            {
                result.Area = mass.Area;
                result.MiddlePoint = mass.Centroid;
                if (sectors != null)
                {
                    result.SectorId = ComputePointSectorIndex(mass.Centroid, sectors);
                }
            }

            return result;
        }
        
        public static GroundAreaData ComputeGroundArea(List<Brep> floorShapes, List<RhinoObject> sectors, Point3d? center = null)
        {
            var result = new GroundAreaData();

            var mass = AreaMassProperties.Compute(floorShapes);

            if (mass != null)
            {
                result.Area = mass.Area;
                result.MiddlePoint = mass.Centroid;
                if (sectors != null)
                {
                    // An explicit center lets the caller decide the sector, while MiddlePoint
                    // still reports the centroid.
                    result.SectorId = ComputePointSectorIndex(center ?? mass.Centroid, sectors);
                }
            }

            return result;
        }

        public static BoundingBox GetBoundingBox(RhinoObject rhinoObject)
        {
            return rhinoObject.Geometry.GetBoundingBox(true);
        }

        public static List<NurbsCurve> ParseFloor(RhinoObject rhinoObject, Plane plane)
        {
            if (rhinoObject.ObjectType == ObjectType.Brep || rhinoObject.ObjectType == ObjectType.Extrusion ) 
            {
                var brep = Brep.TryConvertBrep(rhinoObject.Geometry);
                if (Intersection.BrepPlane(brep, plane, 0.01, out Curve[] intersection, out _))
                {
                    return intersection.Select(p => p.ToNurbsCurve()).ToList();
                }
                else
                {
                    return null;
                }

            }
            else if (rhinoObject.ObjectType == ObjectType.Mesh)
            {
                var sections = Intersection.MeshPlane((Mesh) rhinoObject.Geometry, plane);
                // MeshPlane yields null when the mesh misses the plane, and that null is passed
                // on.
                return sections?.Select(p => p.ToNurbsCurve()).ToList();

            }
            else
            {
                throw new System.Exception("Unsuported type");
            }


        }

        public static List<Brep> GetFloorShape(List<NurbsCurve> curves)
        {
            // A single curve with two control points, such as a straight segment, encloses
            // nothing, so no shape is built.
            if (curves.Count == 1 && curves[0].Points.Count == 2)
                return new List<Brep>();


            // CreatePlanarBreps can return null or null entries; a null result becomes an empty
            // list and null entries are filtered out.
            var floorshape = Brep.CreatePlanarBreps(curves, 0.001)?.ToList() ?? new List<Brep>();
            
            return floorshape.Where(o => o != null).ToList();
        }
    }
}
