/*
 * Base for the categories that check a Rhino object and write its result and display data into the
 * plug-in's dictionaries, keyed by the object's id. Each derived category implements
 * CalculateObject. That method first calls the protected CheckObject. When the check fails,
 * CheckObject calls CreateInvalidObject, which stores a zero-area InvalidObject and an error
 * conduit for the object. Categories are identified only by their Id string.
 */
using System;
using Chameleon.DataObjects;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.DataObjects.Enums;
using Newtonsoft.Json;
using Rhino.DocObjects;
using Rhino.Geometry;
using Chameleon.ChameleonObjects;
using Chameleon.UI.Builders.Categories;
using System.Collections.Generic;

namespace Chameleon.ChameleonCategories
{
    public abstract class ChameleonCategory 
    {
        /// <summary>
        /// Input Data
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public Guid LayerId { get; set; }

        public abstract ChameleonObjectType Type { get; }
        
        protected static ICategoryUiBuilder _uiBuilder;
        [JsonIgnore]
        public abstract ICategoryUiBuilder UiBuilder { get; }

        public ChameleonCategory()
        {
            // Each new category gets a fresh GUID string. A MemberwiseClone copy keeps the same
            // value, so the copy still counts as equal to its source.
            Id = Guid.NewGuid().ToString();
        }

        public abstract void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn);
        public abstract ChameleonCategory ShallowCopy();

        public override bool Equals(object obj)
        {
            // Equality needs the other object's type to derive from ChameleonCategory and its Id
            // to match. Name, layer and settings are not compared.
            return obj != null && obj.GetType().IsSubclassOf(typeof(ChameleonCategory)) && ((ChameleonCategory)obj).Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        protected  void CreateInvalidObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonCategory category, string reason)
        {
            // The marker sits 2 units above the top centre of the bounding box; a box spanning z 0
            // to 10 puts it at z 12. That point also picks the sector. The entries are written
            // through ChameleonPlugIn.Instance, and any earlier entries for the same object id are
            // replaced.
            var bbox = Calculator.GetBoundingBox(rhinoObject);
            var conduitLocation = new Point3d(bbox.Center.X, bbox.Center.Y, bbox.Max.Z + 2);
            var sectorGuid = Calculator.ComputePointSectorIndex(conduitLocation, sectors);
            var areaCalculation = new ObjectCalculationResult()
            {
                Area = 0,
                SectorId = sectorGuid,
                ObjectInfoConduitLocation = conduitLocation
            };
            var plugIn = ChameleonPlugIn.Instance;
            plugIn.CurrentObjectCalculations[rhinoObject.Id] = new InvalidObject(category, areaCalculation, reason);
            plugIn.CurrentConduitData[rhinoObject.Id] = new ErrorConduitObject(bbox);
        }

        protected abstract bool CheckObject(RhinoObject obj, ChameleonCategory objCategory, List<RhinoObject> sectors);
        public abstract double GetCategory2dFootprint(AreaCalculations areaCalculation);
    }
}
