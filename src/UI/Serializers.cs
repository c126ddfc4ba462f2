/*
 * Extension methods turn plug-in domain objects into anonymous objects that Newtonsoft.Json later
 * writes out as JSON for the web view. Some build on each other: a project embeds its category
 * serializations, and aggregated results filter out the buildings entries before the list
 * overloads sort them and embed category, function and calculation serializations. The category
 * and metric-result methods read the plug-in singleton for layer and sector lookups, so the
 * plug-in instance must exist. Several properties hold lazy Select sequences, which run only when
 * the result is serialized, so those lookups happen at that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.Export;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.DocObjects;

namespace Chameleon.UI
{
	/// <summary>
	/// Serializers are used to serialize and deserialize data when communicating with the webapp.
	/// </summary>
	public static class Serializers
	{
		/// <summary>
		/// This cast function does not take validation into account. That way, incomplete categories
		/// will be returned and the user can be informed of the incomplete data in the web interface.
		/// </summary>
		public static object ToJson(this SimpleCategory category)
		{
			// The ?. uses below let a category with no assigned layer still serialize, with null
			// layer fields.
			var categoryLayer = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetObjectCategoryLayer(category.Id);

			// If it's a building category, the category color is the buildings color
			var color = category.ObjectFunction?.Equals(ObjectFunction.BuildingsFunction) == true ?
				DataObjects.Constants.BUILDINGS_COLOR : categoryLayer?.Color;

			// Anonymous property names become the JSON keys, so renaming one changes what the web
			// app receives.
			return new
			{
				category.Id,
				category.Name,
				category.Description,
				FloorHeight = category.FloorHeight,
				HasUndefinedVariables = category.HasUndefinedVariables,
				ObjectFunctionName = category.ObjectFunction?.Name,
				ObjectFunctionType = category.ObjectFunction?.Type.ToString(),
				SelectedLayerId = categoryLayer?.Id,
				SelectedLayerName = categoryLayer?.Name,
				SelectedLayerPath = categoryLayer?.FullPath,
				SelectedColor = color.HasValue ?
					System.Drawing.ColorTranslator.ToHtml(color.Value) : null,
			};
		}

		/// <summary>
		/// This cast function does not take validation into account. That way, incomplete categories
		/// will be returned and the user can be informed of the incomplete data in the web interface.
		/// </summary>
		public static object ToJson(this ComposedCategory category)
		{
			var categoryLayer = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetObjectCategoryLayer(category.Id);

			// The composition counts as invalid when it is invalid as a whole or any of its items
			// is invalid.
			return new
			{
				category.Id,
				category.Name,
				Description = category.Description,
				HasUndefinedVariables = category.HasUndefinedVariables,
				HasInvalidComposition = !category.BuildingComposition.IsValid || category.BuildingComposition.HasInvalidItem,
				SelectedLayerId = categoryLayer?.Id,
				SelectedLayerName = categoryLayer?.Name,
				SelectedLayerPath = categoryLayer?.FullPath,
				SelectedColor = categoryLayer != null ? System.Drawing.ColorTranslator.ToHtml(categoryLayer.Color) : null
			};
		}

		public static object ToJson(this ObjectFunction objectFunction)
		{
			return new
			{
				objectFunction.Id,
				objectFunction.Name,
				Color = System.Drawing.ColorTranslator.ToHtml(objectFunction.Color),
				Type = objectFunction.Type.ToString()
			};
		}

		public static object ToJson(this Project project)
		{
			// A null project yields null, which serializes as JSON null.
			if(project == null) return null;

			// Account is always an object; with no account its three fields are null. CreatedAt
			// uses the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss.
			return new
			{
				project.Id,
				project.Name,
				Description = project.Description,
				SimpleCategories = project.SimpleCategories.Select(p => p.ToJson()),
				ComposedCategories = project.ComposedCategories.Select(p => p.ToJson()),
				CreatedAt = project.CreatedAt.ToString("s"),
				ProjectState = project.ProjectState.ToString(),
				Account = new {
					project.Account?.Id,
					project.Account?.Name,
					IsTeam = project.Account?.IsTeam
				}
			};
		}

		public static object ToJson(this DataObjects.Team account)
		{
			return new { account.Id, account.Name, account.IsTeam };
		}

		public static object ToJson(this DataObjects.DesignVersion version)
		{
			return new { version.Id, version.Name };
		}


		public static object ToJson(this Layer layer)
		{
			return new { Id = layer.Id, Name = layer.Name, FullPath = layer.FullPath, Color = System.Drawing.ColorTranslator.ToHtml(layer.Color) };
		}

		public static List<object> ToJson(this List<Layer> layers)
		{
			return layers.Select(o => o.ToJson()).ToList();
		}

		public static List<object> ToJson(this List<SectorCalculationResult> sectors)
		{
			// Each sector becomes an Id and Name pair, with the Rhino object id as Id.
			return sectors.Select(o => new { Id = o.RhinoObjectId, Name = o.Name }).ToList<object>();
		}

		public static object ToJson(this DataObjects.AggregatedCategoryResults aggregatedResults, bool includeBuildingCategoryOrFunction = false)
		{
			// By default the building category and building function entries are dropped; pass
			// true to keep them in the output.
			var categoryResults = includeBuildingCategoryOrFunction ?
				aggregatedResults.CategoryResults :
				aggregatedResults.CategoryResults.Where(o => o.Key != SimpleCategory.BuildingsCategory);

			var functionResults = includeBuildingCategoryOrFunction ?
				aggregatedResults.FunctionResults :
				aggregatedResults.FunctionResults.Where(o => o.Key != ObjectFunction.BuildingsFunction);

			return new
			{
				CategoryResults = categoryResults.ToList().ToJson(),
				FunctionResults = functionResults.ToList().ToJson(),
				SectorsArea = aggregatedResults.SectorsArea,
				SectorsCount = aggregatedResults.SectorsCount,
				InvalidSectorsCount = aggregatedResults.InvalidSectorsCount,
				ObjectsCount = aggregatedResults.ObjectsCount,
				InvalidObjectsCount = aggregatedResults.InvalidObjectsCount,
			};
		}

		public static List<object> ToJson(this List<KeyValuePair<SimpleCategory, DataObjects.FunctionCalculations>> results)
		{
			// Entries are ordered by the category key's default comparer before each one is
			// serialized with its area and calculations.
			return results.OrderBy(o => o.Key).Select(o => new
			{
				Category = o.Key.ToJson(),
				o.Value.Area,
				Calculations = o.Value.Calculations.ToJson()
			}).ToList<object>();
		}

		public static List<object> ToJson(this List<KeyValuePair<ObjectFunction, DataObjects.FunctionCalculations>> results)
		{
			// Same shape as the category overload, ordered by the function key's default comparer.
			return results.OrderBy(o => o.Key).Select(o => new {
				Function = o.Key.ToJson(),
				o.Value.Area,
				Calculations = o.Value.Calculations.ToJson()
			}).ToList<object>();
		}

		public static List<object> ToJson(
			this Dictionary<ObjectFunctionCalculation, double> calculations)
		{
			// Entries keep the dictionary's enumeration order, since no sort is applied here.
			return calculations.Select(calculation => new {
				Calculation = new { Name = calculation.Key.Name, Identifier = calculation.Key.Identifier },
				calculation.Value }).ToList<object>();
		}

		public static object ToJson(this MainCalculator.Metric metric)
		{
			return new
			{
				Name = metric.Name,
				Id = metric.Id,
				Color = System.Drawing.ColorTranslator.ToHtml(metric.Color),
				GoalType = metric.GoalType.ToString(),
				GoalCriteriaType = metric.GoalCriteriaType.ToString(),
			};
		}

		/// <summary>
		/// Returns the metric results per sector, together with the total result and goal
		/// and the highest sector result.
		/// </summary>
		public static object ToJson(this DataObjects.MetricResults metricSectorResult)
		{
			// ResultMax is the largest sector result, for example 7 for results 3 and 7; with no
			// sector results it becomes double.MaxValue.
			var resultMax = metricSectorResult.SectorResults.Any() ?
				metricSectorResult.SectorResults.Max(o => o.Item2) : double.MaxValue;

			// The Metric block has the same fields as the Metric ToJson overload.
			return new
			{
				Metric = new
				{
					Name = metricSectorResult.Metric.Name,
					Id = metricSectorResult.Metric.Id,
					Color = System.Drawing.ColorTranslator.ToHtml(metricSectorResult.Metric.Color),
					GoalType = metricSectorResult.Metric.GoalType.ToString(),
					GoalCriteriaType = metricSectorResult.Metric.GoalCriteriaType.ToString(),
				},
				TotalGoal = metricSectorResult.TotalGoal,
				TotalResult = metricSectorResult.TotalResult,
				ResultMax = resultMax,
				Results = metricSectorResult.SectorResults.Select(o => {
					// Guid.Empty marks a result outside every sector; a sector id whose lookup
					// returns nothing gives a null Name.
					var sectorName = o.Item1 != Guid.Empty ?
						ChameleonPlugIn.Instance.GetCurrentSectorCalculation(o.Item1)?.Name :
						"Out of sector";

					return new
					{
						Name = sectorName,
						Id = o.Item1,
						Result = o.Item2,
						Goal = o.Item3,
					};
				})
			};
		}

		public static object ToJson(this SectorCalculationResult sectorResult)
		{
			// MetricsOverrides is passed through unchanged for Newtonsoft.Json to serialize.
			return new
			{
				Sector = new { Name = sectorResult.Name, Identifier = sectorResult.RhinoObjectId },
				MetricsOverrides = sectorResult.MetricsGoalsOverride
			};
		}

		public static object ToJson(this List<Export.ChartSectionIteratorItem> areaAnalysisResult)
		{
			// Returns a lazy sequence, not a list, so it is evaluated during serialization.
			return areaAnalysisResult.Select(areaSection => new
			{
				Id = areaSection.Id,
				Name = areaSection.Name,
				TotalArea = areaSection.Area,
				Color = System.Drawing.ColorTranslator.ToHtml(areaSection.Color)
			});
		}
	}
}
