/*
 * Shared checking and floor slicing for volume categories. CheckObject accepts meshes, breps and
 * extrusions. ParseBuilding cuts the object with horizontal planes from bottom to top. Empty
 * levels are skipped until the first floor is found; after that it steps by the height of each
 * floor type the composition supplies. The topmost slice is returned separately as TopShape.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.ChameleonCategories._3d
{
    public abstract class Chameleon3dCategory : ChameleonCategory
    {
        protected override bool CheckObject(RhinoObject obj, ChameleonCategory objCategory, List<RhinoObject> sectors)
        {
            if (obj.ObjectType == ObjectType.Mesh)
            {
                return true;
            }
            if (obj.ObjectType == ObjectType.Brep)
            {
                return true;
            }
            if (obj.ObjectType == ObjectType.Extrusion)
            {
                return true;
            }
            // Any other type is recorded as invalid, with the type named in the reason.
            CreateInvalidObject(obj, sectors, objCategory, $"Object type ({obj.ObjectType}) not compatible with 3D categories");
            return false;
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            return areaCalculation.SectorFootprintArea;
        }

        protected BuildingParseOutput ParseBuilding(RhinoObject rhinoObject,
            BuildingCategory category,
            BuildingComposition composition,
            BoundingBox bbox)
        {
            var output = new BuildingParseOutput() { Floors = new List<FloorData>() };

            // The first cut is 0.001 above the bounding box bottom, not on it.
            double currentHeight = bbox.Min.Z + 0.001;
            bool found = false;
            int slicesTried = 0;
            while (currentHeight <= bbox.Max.Z)
            {
                var slicer = new Plane(new Point3d(0, 0, currentHeight), Vector3d.ZAxis);
                var curves = Calculator.ParseFloor(rhinoObject, slicer);
                var breps = Calculator.GetFloorShape(curves);
                // Regions of area 15 or less, and regions whose area cannot be computed (counted
                // as 0), are dropped.
                var floorBreps = breps.Select(o => new FloorAreaData()
                {
                    Area = AreaMassProperties.Compute(o, true, false, false, false)?.Area ?? 0,
                    Shape = o
                }).Where(o => o.Area > 15).ToList();

                // Before any floor is found, empty slices step 0.5 for tries 0 to 10 and 1 after
                // that. Once a floor has been found, even an empty slice uses up a floor type and
                // its height.
                if (floorBreps.Count == 0 && !found)
                {
                    currentHeight += slicesTried > 10 ? 1 : 0.5;
                }
                else
                {
                    var floorType = composition.GetNextFloorType();
                    var floorHeight = category.GetFloorHeight(floorType);

                    if (floorBreps.Count > 0)
                    {
                        found = true;

                        output.Floors.Add(new FloorData()
                        {
                            FloorHeight = floorHeight,
                            FloorType = floorType,
                            FloorShape = floorBreps
                        });
                    }


                    // The next cut is one floor height higher; a 3.0 residential floor starting at
                    // 0.001 moves the cut to 3.001.
                    currentHeight += floorHeight;
                }

                slicesTried++;
            }

            if (output.Floors.Count != 0)
            {
                // The highest slice is moved out of Floors into TopShape and TopShapeType, so
                // Floors keeps only the slices below it and may become empty.
                output.TopShapeType = output.Floors[output.Floors.Count - 1].FloorType;
                output.TopShape = output.Floors[output.Floors.Count - 1].FloorShape.Select(o => o.Shape).ToList();

                output.Floors.RemoveAt(output.Floors.Count - 1);
            }


            return output;
        }
    }
}
