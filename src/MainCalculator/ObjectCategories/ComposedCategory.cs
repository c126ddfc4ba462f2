/*
 * Category for mixed-use buildings whose results come from a BuildingComposition rather than a
 * single function. EvaluateObject slices a building object by that composition, sums floor areas
 * per simple category, runs each category's function on its total and fills the object result.
 * After project deserialization the composition's categories are relinked and its flags
 * recomputed.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using Rhino.DocObjects;
using System.Linq;

namespace Chameleon.MainCalculator.ObjectCategories
{
    public class ComposedCategory : CategoryBase
    {
        [JsonProperty]
        public BuildingComposition BuildingComposition { get; private set; }

        public override bool IsComposedCategory => true;

        public ComposedCategory(ComposedCategoryV1 v1, System.Collections.Generic.List<SimpleCategory> categories)
        {
            Id = v1.Id;
            Name = v1.Name;
            Description = v1.Description;
            CreatedAt = v1.CreatedAt;
            BuildingComposition = new BuildingComposition(v1.BuildingComposition, categories);
            HasUndefinedVariables = BuildingComposition.HasUndefinedVariables;
        }

        public override IDisplayable EvaluateObject(RhinoObject rhinoObject, ObjectCalculationResult objectResult)
        {
            RhinoObjectEvaluator.EnsureIsBuildingObject(rhinoObject, "Invalid object for mixed-use building category");
            var slices = RhinoObjectEvaluator.ParseRhinoVolumeObject(rhinoObject, BuildingComposition);

            // Floor results pair a category with a slice result; grouping on the category makes
            // floors that share one get summed together below.
            var slicesByCategory = slices.FloorResults.GroupBy(o => o.Item1, o => o.Item2).ToList();
            var sliceResults = slicesByCategory.Select(categoryData =>
            {
                var category = categoryData.Key;
                var totalArea = 0.0;
                foreach (var result in categoryData)
                {
                    totalArea += result.TotalArea;
                }

                // Each category's own function and variable values are used with the summed area;
                // for example, three floors of 200 give an area of 600.
                var calculations = category.ObjectFunction.Calculate(category.VariableValues, totalArea);

                return new CategoryCalculationsResult
                {
                    Category = category,
                    Area = totalArea,
                    Calculations = calculations
                };
            }).ToList();

            var bounds = rhinoObject.Geometry.GetBoundingBox(false);
            objectResult.CategoryResults = sliceResults;
            objectResult.ObjectDimension = Chameleon.DataObjects.Enums.ObjectDimension.Building;
            // Footprint is the area of the first floor result, or 0 when there are none.
            objectResult.BuildingFootprintArea = slices.FloorResults.Any() ? slices.FloorResults.First().Item2.TotalArea : 0;
            objectResult.OriginalObjectHeight = bounds.Max.Z - bounds.Min.Z;
            return new BuildingConduitData(slicesByCategory, slices.Ceiling);
        }

        [JsonConstructor]
        private ComposedCategory()
        {
        }

        public bool IsSame(ComposedCategory other)
        {
            // Id and CreatedAt are not compared, only content.
            return Name == other.Name &&
                Description == other.Description &&
                BuildingComposition.IsSame(other.BuildingComposition);
        }

        public override void AfterProjectDeserialized(Project project)
        {
            // Categories must be assigned before InitDerivedFields, otherwise the validity flags
            // would see every category as null.
            BuildingComposition.CompositionItems.ForEach(o => o.AssignCategory(project.SimpleCategories));
            BuildingComposition.InitDerivedFields();
            HasUndefinedVariables = BuildingComposition.HasUndefinedVariables;
        }
    }
}
