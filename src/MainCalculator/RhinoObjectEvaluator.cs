/*
 * Checks that Rhino objects can serve as floor-area or building-volume inputs, and turns them into
 * area properties or per-floor sections. The Ensure methods throw for unsupported or unsuitable
 * geometry and wrap the specific reason in the caller's message. The Parse methods then compute
 * areas with RhinoCommon, or walk a BuildingSlicer up the building's bounding box. Volume slicing
 * uses either one uniform floor height, or a BuildingComposition whose items stack fixed floor
 * counts below and above a filling item that takes the remaining height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.MainCalculator.ObjectCategories;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Chameleon.MainCalculator
{
    public static class RhinoObjectEvaluator
    {
        /// <summary>
        /// Tolerance for the curve planarity check and for computing a curve's area.
        /// </summary>
        private const double PLANAR_TOLERANCE = 0.01;
        /// <summary>
        /// Added before the filling floor count is rounded down. A height that is an exact multiple
        /// of the floor height but lands just below it through floating-point error still counts
        /// its last floor.
        /// </summary>
        private const double FLOOR_MATCHING_OFFSET = 0.01;

        public static void EnsureIsClosedPlanarCurve(RhinoObject rhinoObject)
        {
            if(rhinoObject.ObjectType != ObjectType.Curve)
                throw new Exception("Object must be a curve");
            var curve = (Rhino.Geometry.Curve) rhinoObject.Geometry;
            if(!curve.IsClosed)
                throw new Exception("Curve must be closed");
            if(!curve.IsPlanar(PLANAR_TOLERANCE))
                throw new Exception("Curve must be planar");
        }

        /// <summary>
        /// Accepts open area geometry: a closed planar curve, or a valid surface, brep or mesh that
        /// is not solid, with breps also manifold. Any failure, including an unsupported object
        /// type, becomes one exception reading errorMessage followed by the reason in parentheses.
        /// </summary>
        public static void EnsureIsAreaObject(RhinoObject rhinoObject, string errorMessage)
        {
            try
            {
                if (rhinoObject.ObjectType == ObjectType.Curve)
                    EnsureIsClosedPlanarCurve(rhinoObject);
                else if (rhinoObject.ObjectType == ObjectType.Surface)
                {
                    var surface = (Rhino.Geometry.Surface) rhinoObject.Geometry;
                    if (!surface.IsValid)
                        throw new Exception("Surface is not valid");
                    if (surface.IsSolid)
                        throw new Exception("Surface cannot be solid");
                }
                else if (rhinoObject.ObjectType == ObjectType.Brep)
                {
                    var brep = (Brep)rhinoObject.Geometry;
                    if (!brep.IsValid)
                        throw new Exception("Brep is not valid");
                    if(!brep.IsManifold)
                        throw new Exception("Brep must be manifold");
                    if (brep.IsSolid)
                        throw new Exception("Brep cannot be solid");
                }
                else if (rhinoObject.ObjectType == ObjectType.Mesh)
                {
                    var mesh = (Mesh)rhinoObject.Geometry;
                    if (!mesh.IsValid)
                        throw new Exception("Mesh is not valid");
                    if (mesh.IsSolid)
                        throw new Exception("Mesh cannot be solid");
                }
                else
                    throw new Exception($"{rhinoObject.ObjectType} is not supported");
            }
            catch (Exception e)
            {
                throw new Exception($"{errorMessage} ({e.Message})");
            }
        }

        /// <summary>
        /// For surfaces, extrusions, breps and meshes only the area is requested, with the moment
        /// flags false. Types not listed return null rather than throwing.
        /// </summary>
        public static AreaMassProperties ParseRhinoAreaObject(RhinoObject rhinoObject)
        {
            if (rhinoObject.ObjectType == ObjectType.Curve)
            {
                return AreaMassProperties.Compute((Rhino.Geometry.Curve)rhinoObject.Geometry, PLANAR_TOLERANCE);
            }

            if (rhinoObject.ObjectType == ObjectType.Surface)
            {
                return AreaMassProperties.Compute((Rhino.Geometry.Surface)rhinoObject.Geometry, true, false, false, false);
            }

            if (rhinoObject.ObjectType == ObjectType.Extrusion)
            {
                return AreaMassProperties.Compute((Extrusion)rhinoObject.Geometry, true, false,false, false);
            }
            
            if (rhinoObject.ObjectType == ObjectType.Brep)
            {
                return AreaMassProperties.Compute((Brep)rhinoObject.Geometry, true, false, false, false);
            }

            if (rhinoObject.ObjectType == ObjectType.Mesh)
            {
                return AreaMassProperties.Compute((Mesh)rhinoObject.Geometry, true, false, false, false);
            }

            return null;
        }

        /// <summary>
        /// The reverse of the area check: surfaces, extrusions, breps and meshes must be valid and
        /// solid, breps must also be manifold and meshes closed. Curves and other types are
        /// rejected.
        /// </summary>
        public static void EnsureIsBuildingObject(RhinoObject rhinoObject, string errorMessage)
        {
            try
            { 
                if (rhinoObject.ObjectType == ObjectType.Surface)
                {
                    var surface = (Rhino.Geometry.Surface) rhinoObject.Geometry;
                    if (!surface.IsValid)
                        throw new Exception("Surface is not valid");
                    if(!surface.IsSolid)
                        throw new Exception("Surface must be solid");
                }
                else if (rhinoObject.ObjectType == ObjectType.Extrusion)
                {
                    var extrusion = (Extrusion)rhinoObject.Geometry;
                    if (!extrusion.IsValid)
                        throw new Exception("Extrusion is not valid");  
                    if(!extrusion.IsSolid)
                        throw new Exception("Extrusion must be solid");
                }
                else if (rhinoObject.ObjectType == ObjectType.Brep)
                {
                    var brep = (Brep)rhinoObject.Geometry;
                    if (!brep.IsValid)
                        throw new Exception("Brep is not valid");
                    if(!brep.IsManifold)
                        throw new Exception("Brep must be manifold");
                    if (!brep.IsSolid)
                        throw new Exception("Brep must be solid");
                }
                else if (rhinoObject.ObjectType == ObjectType.Mesh)
                {
                    var mesh = (Mesh)rhinoObject.Geometry;
                    if (!mesh.IsValid)
                        throw new Exception("Mesh is not valid");
                    if (!mesh.IsSolid)
                        throw new Exception("Mesh must be solid");
                    if (!mesh.IsClosed)
                        throw new Exception("Mesh must be closed");
                }
                else
                    throw new Exception($"{rhinoObject.ObjectType} is not supported");
            }
            catch (Exception e)
            {
                throw new Exception($"{errorMessage} ({e.Message})");
            }
        }

        /// <summary>
        /// Each pass slices the level just reached and records the previous slice as a floor, so
        /// the slice left at the end is the roof. With bottom Z 0, floorHeight 3 and box top 9,
        /// floors are recorded at 0, 3 and 6, and cuts are made at 2.95, 5.95 and 8.95. The loop
        /// stops at height 12, since 11.95 exceeds 9, which leaves the Z 9 slice as Ceiling.
        /// </summary>
        public static SimpleSlicingResult ParseRhinoVolumeObject(RhinoObject rhinoObject, double floorHeight)
        {
            var rhinoObjectBoundingBox = rhinoObject.Geometry.GetBoundingBox(true);
            var slicer = new BuildingSlicer(rhinoObject);

            var bottomFloor = slicer.GetBuildingBottom();

            var computedFloors = new List<FloorAreaData>();
            var height = bottomFloor.Z;
            // Negative, so each cut sits 0.05 below the floor level while the stored Z stays at
            // the level itself.
            var offset = -BuildingSlicer.FLOOR_PLANE_OFFSET;

            while (true)
            {
                height += floorHeight;
                if (height + offset > rhinoObjectBoundingBox.Max.Z)
                {
                    break;
                }

                computedFloors.Add(bottomFloor);
                bottomFloor = slicer.GetSliceAtHeight(height, offset);
            }

            // Invalid floor sections are dropped, but the ceiling is returned whether or not it is
            // valid.
            return new SimpleSlicingResult
            {
                Ceiling = bottomFloor,
                FloorResults = computedFloors.Where(o => o.IsValid).ToList()
            };
        }

        /// <summary>
        /// Assigns floors in three phases: the items before the default item with their own floor
        /// counts, then the default filling item repeated to fill the leftover height, then the
        /// items after it. Each added floor is tagged with its item's category. As in the simple
        /// overload, each floor is the slice taken one step earlier.
        /// </summary>
        public static ComposedSlicingResult ParseRhinoVolumeObject(RhinoObject rhinoObject, BuildingComposition buildingComposition)
        {
            if(!buildingComposition.IsValid)
                throw new Exception("Building composition of this category is invalid.");
            var compositionItems = buildingComposition.CompositionItems.Where(o => o.IsValid).ToList();
                
            var computedFloors = new List<(SimpleCategory, FloorAreaData)>();
            var rhinoObjectBoundingBox = rhinoObject.Geometry.GetBoundingBox(true);
            var slicer = new BuildingSlicer(rhinoObject);
            var bottomFloor = slicer.GetBuildingBottom();
            
            // After the last item, Current is null, which ends the final loop. The first loop
            // stops only if a valid item marked IsDefaultItem comes before that.
            var compositionEnumerator = compositionItems.GetEnumerator();
            compositionEnumerator.MoveNext();
            
            var height = bottomFloor.Z;
            var offset = -BuildingSlicer.FLOOR_PLANE_OFFSET;
            
            while (!compositionEnumerator.Current.IsDefaultItem)
            {
                for (int i = 0; i < compositionEnumerator.Current.FloorsCount; i++)
                {
                    height += compositionEnumerator.Current.ItemFloorHeight;
                    // Running past the box top returns early with the floors gathered so far, so
                    // no filling or upper items are added.
                    if (height + offset > rhinoObjectBoundingBox.Max.Z)
                    {
                        return new ComposedSlicingResult
                        {
                            Ceiling = bottomFloor,
                            FloorResults = computedFloors
                        };
                    }

                    computedFloors.Add((compositionEnumerator.Current.ObjectCategory, bottomFloor));
                    bottomFloor = slicer.GetSliceAtHeight(height, offset);
                }
                compositionEnumerator.MoveNext();
            }

            // Example: box top 30, height 6 after the lower items, 6 needed above the filler,
            // filler floors of 3. Then 30 - 6 - 6 + 0.01 = 18.01 gives 6 filling floors spanning
            // 18, and the checker starts at 6 + 6 + 18 = 30.
            var fillingHeight = buildingComposition.GetHeightAboveFillingItem();
            
            var fillingAreaHeight = rhinoObjectBoundingBox.Max.Z - height - fillingHeight + FLOOR_MATCHING_OFFSET;
            var fillingFloors = Math.Floor(fillingAreaHeight / compositionEnumerator.Current.ItemFloorHeight);
            var lastFillingFloorAreaHeight = fillingFloors * compositionEnumerator.Current.ItemFloorHeight;
            
            //this value is to find the first floor filling item, which does not pass through slicing plane 
            var fillingCheckerHeight = height + fillingHeight + lastFillingFloorAreaHeight;

            //use height check checker
            for (; fillingFloors > 0; fillingFloors--)
            {
                if(slicer.GetSliceAtHeight(fillingCheckerHeight, offset).IsValid)
                    break;
                fillingCheckerHeight -= compositionEnumerator.Current.ItemFloorHeight;
            }

            // Filling floors have no top check, because their count was already fitted to the
            // remaining height.
            for (int i = 0; i < fillingFloors; i++)
            {
                height += compositionEnumerator.Current.ItemFloorHeight;
                computedFloors.Add((compositionEnumerator.Current.ObjectCategory, bottomFloor));
                bottomFloor = slicer.GetSliceAtHeight(height, offset);
            }
            compositionEnumerator.MoveNext();
            
            // Items above the filler are stacked like the lower ones, again returning early at the
            // box top.
            while (compositionEnumerator.Current !=  null)
            {
                for (int i = 0; i < compositionEnumerator.Current.FloorsCount; i++)
                {
                    height += compositionEnumerator.Current.ItemFloorHeight;
                    if (height + offset > rhinoObjectBoundingBox.Max.Z)
                    {
                        return new ComposedSlicingResult
                        {
                            Ceiling = bottomFloor,
                            FloorResults = computedFloors
                        };
                    }

                    computedFloors.Add((compositionEnumerator.Current.ObjectCategory, bottomFloor));
                    bottomFloor = slicer.GetSliceAtHeight(height, offset);
                }
                compositionEnumerator.MoveNext();
            }

            return new ComposedSlicingResult
            {
                Ceiling = bottomFloor,
                FloorResults = computedFloors
            };
        }
    }
}
