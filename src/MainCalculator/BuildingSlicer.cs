/*
 * Cuts a Rhino mesh, brep or extrusion with horizontal planes and returns the section curves of
 * each cut as FloorAreaData tagged with a Z level. The constructor stores the object's bounding
 * box and geometry. GetBuildingBottom scans upward from the box bottom for the first valid
 * section, and GetSliceAtHeight makes every later cut, passing it to the mesh or the brep
 * intersection overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Chameleon.MainCalculator
{
    public class BuildingSlicer
    {
        private BoundingBox _bbox;

        private Mesh _mesh;
        private Brep _brep;

        /// <summary>
        /// Shift of the cutting plane from the nominal height. GetBuildingBottom cuts above the
        /// height, while RhinoObjectEvaluator negates the value to cut just below each floor level.
        /// </summary>
        public static double FLOOR_PLANE_OFFSET = 0.05;
        
        /// <summary>
        /// Extrusions are converted to a brep. Any other object type leaves both geometry fields
        /// null, so GetSliceAtHeight throws for it.
        /// </summary>
        public BuildingSlicer(RhinoObject rhinoObject)
        {
            _bbox = rhinoObject.Geometry.GetBoundingBox(true);
            if (rhinoObject.ObjectType == ObjectType.Mesh)
                _mesh = (Mesh) rhinoObject.Geometry;
            if (rhinoObject.ObjectType == ObjectType.Brep)
                _brep = (Brep) rhinoObject.Geometry;
            if (rhinoObject.ObjectType == ObjectType.Extrusion)
                _brep = Brep.TryConvertBrep(rhinoObject.Geometry);
        }

        /// <summary>
        /// Method tries to find firs slice that isn't origin point.
        /// Some modelers may create empty objects (Mesh -> which does not pass through coordinate system origin fiels to create surface)
        /// </summary>
        public FloorAreaData GetBuildingBottom()
        {
            var height = _bbox.Min.Z;
            var offset = FLOOR_PLANE_OFFSET;

            // Up to five tries at 0.5 steps: with Min.Z = 0 the cuts are at 0.05, 0.55, 1.05, 1.55
            // and 2.05. The loop stops earlier once the next cut would be above the box.
            for (int i = 0; i < 5; i++)
            {
                var firstFloor = GetSliceAtHeight(height, offset);
                if (firstFloor.IsValid)
                    return firstFloor;
                
                height += 0.5;
                if (height + offset > _bbox.Max.Z)
                {
                    break;
                }
            }

            throw new Exception("Could not find bottom of the building");
        }

        public FloorAreaData GetSliceAtHeight(double height, double offset)
        {
            var plane = new Plane(
                new Point3d(0, 0, height + offset), 
                Vector3d.ZAxis);
            
            if(_mesh != null)
                return GetFloorAreaDataOnPlane(_mesh, plane, offset);
            if(_brep != null)
                return GetFloorAreaDataOnPlane(_brep, plane, offset);
            throw new Exception("Slicing of unsuported object type failed");
        }

        private FloorAreaData GetFloorAreaDataOnPlane(Mesh rhinoObjectMesh, Plane plane, double offset)
        {
            var intersectionCurve = Intersection.MeshPlane(rhinoObjectMesh, plane)?.Select(p => p.ToNurbsCurve()).ToList();

            // The stored level is the nominal height with the offset removed again, not the
            // plane's own Z.
            return new FloorAreaData(intersectionCurve, plane.OriginZ - offset);
        }
        
        private FloorAreaData GetFloorAreaDataOnPlane(Brep rhinoObjectBrep, Plane plane, double offset)
        {
            if (Intersection.BrepPlane(rhinoObjectBrep, plane, 0.01, out var curves, out _))
            {
                var intersectionCurves = curves.Select(p=>p.ToNurbsCurve()).ToList();
                return new FloorAreaData(intersectionCurves, plane.OriginZ - offset);
            }
            return new FloorAreaData(new List<NurbsCurve>(), plane.OriginZ - offset);
        }
    }
}
