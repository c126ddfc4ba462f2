/*
 * Defines a category that applies one object function, with its own variable values and floor
 * height, to Rhino objects, along with the slicing result containers. EvaluateObject checks the
 * object against the function's dimension, measures its area (summed over floors for buildings),
 * writes the function's calculations into the passed ObjectCalculationResult and returns display
 * data. HasUndefinedVariables is computed both when building from a V1 record and after JSON
 * deserialization.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.MainCalculator.ObjectFunctions;
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Chameleon.MainCalculator.ObjectCategories
{
    public class SimpleCategory : CategoryBase, IComparable<SimpleCategory>, IComparer<SimpleCategory>
    {
        /// <summary>
        /// Shared instance bound to the buildings function, with no floor height and no variable
        /// values.
        /// </summary>
        public static SimpleCategory BuildingsCategory = new SimpleCategory() { ObjectFunction = ObjectFunction.BuildingsFunction, Name = ObjectFunction.BuildingsFunction.Name, VariableValues = new Dictionary<string, double?>() };

        [JsonProperty]
        public double? FloorHeight { get; private set; }

        [JsonProperty]
        public Dictionary<string, double?> VariableValues { get; private set; }

        [JsonProperty]
        public ObjectFunction ObjectFunction { get; private set; }

        [JsonProperty]
        public override bool IsComposedCategory => false;

        /// <summary>
        /// Builds a category from a V1 record, resolving its function by id from objectFunctions;
        /// First throws if no function matches, and ToDictionary throws on duplicate variable
        /// identifiers.
        /// </summary>
        public SimpleCategory(SimpleCategoryV1 v1, List<ObjectFunction> objectFunctions)
        {
            Id = v1.Id;
            Name = v1.Name;
            Description = v1.Description;
            FloorHeight = v1.FloorHeight;
            CreatedAt = v1.CreatedAt;
            VariableValues = v1.VariableValues.ToDictionary(o => o.VariableIdentifier, o => o.VariableValue);
            ObjectFunction = objectFunctions.First(o => o.Id == v1.ObjectFunctionId);
            // True when some function variable has neither a default nor a value here. A key
            // present with a null value still counts as defined, since only ContainsKey is
            // checked.
            HasUndefinedVariables = ObjectFunction.Variables.Any(o => !o.DefaultValue.HasValue && !VariableValues.ContainsKey(o.Identifier));
        }

        /// <summary>
        /// Used by Json.NET; the private setters are filled through JsonProperty.
        /// </summary>
        [JsonConstructor]
        private SimpleCategory(){}

        /// <summary>
        /// Point objects are only type-checked: no result is written and null is returned. Area
        /// objects use the parsed area, or 0 when parsing yields null. Building objects require
        /// FloorHeight, since .Value throws when it is null; floor areas are summed, e.g. floors of
        /// 100, 100 and 80 give 280 for the calculations and 100 as footprint, taken from the first
        /// floor entry.
        /// </summary>
        public override IDisplayable EvaluateObject(RhinoObject rhinoObject, ObjectCalculationResult objectResult)
        {
            if (ObjectFunction.Type == ObjectDimension.Point)
            {
                if (rhinoObject.ObjectType != Rhino.DocObjects.ObjectType.Point)
                    throw new Exception("Invalid object for point category");
                return null;
            }

            else if (ObjectFunction.Type == ObjectDimension.Area)
            {
                RhinoObjectEvaluator.EnsureIsAreaObject(rhinoObject, "Invalid object for area category");
                var rhinoAreaResult = RhinoObjectEvaluator.ParseRhinoAreaObject(rhinoObject);
                var totalArea = rhinoAreaResult?.Area ?? 0;

                objectResult.ObjectDimension = ObjectDimension.Area;
                objectResult.CategoryResults = new List<CategoryCalculationsResult>()
                {
                    new CategoryCalculationsResult()
                    {
                        Category = this,
                        Area = totalArea,
                        Calculations = ObjectFunction.Calculate(VariableValues,totalArea)
                    }
                };

                return new AreaConduitData(rhinoObject.Geometry, this);
            }

            else if (ObjectFunction.Type == ObjectDimension.Building)
            {
                RhinoObjectEvaluator.EnsureIsBuildingObject(rhinoObject, "Invalid object for building category");
                var rhinoBuildingResult = RhinoObjectEvaluator.ParseRhinoVolumeObject(rhinoObject, FloorHeight.Value);

                var floorResults = rhinoBuildingResult.FloorResults;
                var totalArea = 0.0;
                foreach(var floor in floorResults)
                {
                    totalArea += floor.TotalArea;
                }

                objectResult.ObjectDimension = ObjectDimension.Building;
                objectResult.BuildingFootprintArea = floorResults.Any() ? floorResults.First().TotalArea : 0;
                objectResult.CategoryResults = new List<CategoryCalculationsResult>()
                {
                    new CategoryCalculationsResult()
                    {
                        Category = this,
                        Area = totalArea,
                        Calculations = ObjectFunction.Calculate(VariableValues, totalArea)
                    }
                };

                return new BuildingConduitData(rhinoBuildingResult.FloorResults, rhinoBuildingResult.Ceiling, this);
            }

            else throw new Exception("Unsuported category type");
        }

        /// <summary>
        /// Compares content only; Id, CreatedAt and VariableValues are not part of the check.
        /// </summary>
        public bool IsSame(SimpleCategory other) => Name == other.Name && Description == other.Description
            && FloorHeight == other.FloorHeight && ObjectFunction.IsSame(other.ObjectFunction);

        public int CompareTo(SimpleCategory other) => Compare(this, other);

        /// <summary>
        /// Orders by object function first and by creation time within the same function; the
        /// instance it is called on plays no part.
        /// </summary>
        public int Compare(SimpleCategory x, SimpleCategory y)
        {
            var functionComparation = x.ObjectFunction.CompareTo(y.ObjectFunction);
            if(functionComparation != 0) return functionComparation;
            return x.CreatedAt.CompareTo(y.CreatedAt);
        }

        /// <summary>
        /// Recomputes the flag with the same rule as the V1 constructor, from the deserialized
        /// function and values.
        /// </summary>
        public override void AfterProjectDeserialized(Project project)
        {
            HasUndefinedVariables = ObjectFunction.Variables.Any(o => !o.DefaultValue.HasValue && !VariableValues.ContainsKey(o.Identifier));
        }
    }

    public class SimpleSlicingResult
    {
        public List<FloorAreaData> FloorResults { get; set; }
        public FloorAreaData Ceiling { get; set; }
    }

    /// <summary>
    /// Like SimpleSlicingResult, but each floor is paired with the simple category it belongs to.
    /// </summary>
    public class ComposedSlicingResult
    {
        public List<(SimpleCategory, FloorAreaData)> FloorResults { get; set; }
        public FloorAreaData Ceiling { get; set; }
    }
}
