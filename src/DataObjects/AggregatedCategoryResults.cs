/*
 * Sums calculation results two ways, per category and per the object function of that category,
 * and also counts sectors and objects with their invalid subsets. Single objects and sectors are
 * added one at a time, and a whole aggregation can be merged in. Merging adds its counts, areas,
 * floor areas and each expression result into the matching entries. Get-or-create helpers keep
 * exactly one FunctionCalculations entry per key in each dictionary.
 */
using System.Collections.Generic;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;

namespace Chameleon.DataObjects;
public class AggregatedCategoryResults()
{
	public Dictionary<SimpleCategory, FunctionCalculations> CategoryResults = [];
	public  Dictionary<ObjectFunction, FunctionCalculations> FunctionResults = [];
	
	public double  SectorsArea { get;private set; }
	public double  SectorsCount { get;private set; }
	public double  InvalidSectorsCount { get;private set; }
	public int  ObjectsCount { get;private set; }
	public int  InvalidObjectsCount { get;private set; }

	/// <summary>
	/// Lazily creates the entry on first use, so callers never see a missing key.
	/// </summary>
	private FunctionCalculations GetCategoryCalculations(SimpleCategory category)
	{
		
		if(!CategoryResults.ContainsKey(category)) CategoryResults.Add(category, new FunctionCalculations());
		return CategoryResults[category];
	}
	
	private FunctionCalculations GetFunctionCalculations(ObjectFunction objectFunction)
	{
		if(!FunctionResults.ContainsKey(objectFunction)) FunctionResults.Add(objectFunction, new FunctionCalculations());
		return FunctionResults[objectFunction];
	}

	/// <summary>
	/// Each category result is added both to its category and to that category's function. Function
	/// totals are therefore the sum over every category that shares the function.
	/// </summary>
	private void AddCategoryResultToAggregation(CategoryCalculationsResult categoryResult)
	{
		var categoryCalculations = GetCategoryCalculations(categoryResult.Category);
		var functionCalculations = GetFunctionCalculations(categoryResult.Category.ObjectFunction);

		categoryCalculations.Area += categoryResult.Area;
		functionCalculations.Area += categoryResult.Area;
		
		foreach (var functionCalculationResult in categoryResult.Calculations)
		{
			// Each expression result goes through AddCalculationResult on both entries, so the
			// same combining rule applies to category and function views.
			categoryCalculations.AddCalculationResult(functionCalculationResult.Expression, functionCalculationResult.Result);
			functionCalculations.AddCalculationResult(functionCalculationResult.Expression, functionCalculationResult.Result);
		}
	}

	public  void AddSectorToResults(SectorCalculationResult sectorCalculationResult)
	{
		SectorsCount++;
		SectorsArea += sectorCalculationResult.Area;
		if(!sectorCalculationResult.IsValid) InvalidSectorsCount++;
	}
	
	public  void AddToResults(ObjectCalculationResult objectCalculationResult)
	{
		ObjectsCount++;
		if(!objectCalculationResult.IsValid) InvalidObjectsCount++;
		
		// For buildings, the Buildings category receives the footprint area as Area, and the areas
		// of all its category results go into TmpFloorArea. Example: a footprint of 100 with two
		// floor results of 100 each gives Buildings Area +100 and TmpFloorArea +200. Step 142 then
		// also adds 200 under the floors' own categories.
		if (objectCalculationResult.ObjectDimension == Enums.ObjectDimension.Building)
		{
			var buildingCalculations = GetCategoryCalculations(SimpleCategory.BuildingsCategory);
			var buildingFunctionCalculations= GetFunctionCalculations(SimpleCategory.BuildingsCategory.ObjectFunction);
			
			buildingCalculations.Area += objectCalculationResult.BuildingFootprintArea;
			buildingFunctionCalculations.Area	+= objectCalculationResult.BuildingFootprintArea;
			
			foreach (var categoryResult in objectCalculationResult.CategoryResults)
			{
				buildingCalculations.TmpFloorArea += categoryResult.Area;
				buildingFunctionCalculations.TmpFloorArea += categoryResult.Area;
			}
		}
		 
		foreach (var categoryResult in objectCalculationResult.CategoryResults) AddCategoryResultToAggregation(categoryResult);
	}
	
	public  void AddToResults(AggregatedCategoryResults aggregatedResults)
	{
		// A null aggregation is ignored, so merging a missing sector result is a no-op.
		if (aggregatedResults == null) return;
			
		SectorsArea += aggregatedResults.SectorsArea;
		SectorsCount += aggregatedResults.SectorsCount;
		InvalidSectorsCount += aggregatedResults.InvalidSectorsCount;
		ObjectsCount += aggregatedResults.ObjectsCount;
		InvalidObjectsCount += aggregatedResults.InvalidObjectsCount;
		
		foreach (var (category, categoryResults) in aggregatedResults.CategoryResults)
		{
			var categoryCalculations = GetCategoryCalculations(category);
			categoryCalculations.Area += categoryResults.Area;
			categoryCalculations.TmpFloorArea += categoryResults.TmpFloorArea;
			// Expression results are merged through AddCalculationResult, the same path used for
			// single objects.
			foreach (var (exp, result) in categoryResults.Calculations)
			{
				categoryCalculations.AddCalculationResult(exp, result);
			}
		}
		
		foreach(var(objectFunction, functionResults) in aggregatedResults.FunctionResults)
		{
			var functionCalculations = GetFunctionCalculations(objectFunction);
			functionCalculations.Area += functionResults.Area;
			functionCalculations.TmpFloorArea += functionResults.TmpFloorArea;
			
			foreach (var (exp, result) in functionResults.Calculations)
			{
				functionCalculations.AddCalculationResult(exp, result);
			}
		}
	}

}
