/*
 * Holds one aggregation for the whole document and one per sector id, and every added sector or
 * object is fed into both. CalculateMetrics turns each aggregation into a dictionary of encoded
 * variable names and evaluates every enabled project metric against the total and against each
 * sector. It stores the value and the goal for each. All additions must come before
 * CalculateMetrics, because MetricsResults is rebuilt only when that method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;

namespace Chameleon.DataObjects
{
	public class AnalyzerResults
	{
		private AggregatedCategoryResults _totalCategoryResults {get;set;}
		private Dictionary<Guid, AggregatedCategoryResults> _sectorCategoryResults {get;set;}

		public List<MetricResults> MetricsResults {get;private set;}

		public AnalyzerResults()
		{
			_totalCategoryResults = new AggregatedCategoryResults();
			_sectorCategoryResults = [];
			MetricsResults = [];
		}
		
		public void AddSectorToResults(SectorCalculationResult sectorCalculationResult)
		{
			_totalCategoryResults.AddSectorToResults(sectorCalculationResult);
			
			// Sectors are keyed by their own RhinoObjectId and objects by their SectorId. An
			// object lands in a sector's entry only when the two Guids match.
			if(!_sectorCategoryResults.ContainsKey(sectorCalculationResult.RhinoObjectId)) _sectorCategoryResults.Add(sectorCalculationResult.RhinoObjectId, new AggregatedCategoryResults());
			_sectorCategoryResults[sectorCalculationResult.RhinoObjectId].AddSectorToResults(sectorCalculationResult);
		}

		public void AddToResults(ObjectCalculationResult objectCalculationResult)
		{
			_totalCategoryResults.AddToResults(objectCalculationResult);
			
			if(!_sectorCategoryResults.ContainsKey(objectCalculationResult.SectorId)) _sectorCategoryResults.Add(objectCalculationResult.SectorId, new AggregatedCategoryResults());
			_sectorCategoryResults[objectCalculationResult.SectorId].AddToResults(objectCalculationResult);
		}

		public AggregatedCategoryResults GetTotalResults()
		{
			return _totalCategoryResults;
		}

		public AggregatedCategoryResults GetSectorResults(Guid sectorId)
		{
			// An unknown sector id yields a fresh empty aggregation that is not stored, so the
			// caller gets zeros rather than a missing key.
			return _sectorCategoryResults.TryGetValue(sectorId, out var results) 
				? results 
				: new AggregatedCategoryResults();
		}
		public List<KeyValuePair<Guid, AggregatedCategoryResults>> GetSectorsResults()
		{  
			return _sectorCategoryResults.ToList();
		}

		public void CalculateMetrics() {
			var metricsList = ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrrentEnabledProjectMetrics;
			// Each sector's variables are built once here and reused for every metric.
			var sectorMetricsVariables = _sectorCategoryResults.Select(o => (o.Key, GetSectorMetricsVariables(o.Value))).ToList();
			Dictionary<string, double> totalMetricsVariables = GetSectorMetricsVariables(_totalCategoryResults);
			MetricsResults = metricsList.Select(metric => new MetricResults()
			{
				Metric =  metric,
				TotalResult = metric.Calculate(totalMetricsVariables),
				TotalGoal = metric.GetMetricGoal(totalMetricsVariables),
				SectorResults = sectorMetricsVariables.Select(p => {
					var result = metric.Calculate(p.Item2);
					// Only sector goals receive the sector id; the total goal is computed from the
					// variables alone.
					var goal = metric.GetMetricGoal(p.Item2, p.Key);
					return (p.Key, result, goal);
				}).ToList()
		}).ToList();
	
}

		/// <summary>
		/// Dictionary.Add throws if two entries encode to the same key, so function identifiers and
		/// calculation identifiers must produce distinct encoded names.
		/// </summary>
		private Dictionary<string, double> GetSectorMetricsVariables(AggregatedCategoryResults sectorAggregatedResults)
		{
			Dictionary<string, double> metricsVariables =  [];
			
			// Every variable set contains the sector area and object count under the sector
			// identifier, even when no objects were added.
			metricsVariables.Add(Metric.GetEncodedMetricExpression(Constants.SECTOR_FUNCTION_IDENTIFIER, Constants.AREA_CALCULATION_IDENTIFIER), sectorAggregatedResults.SectorsArea);
			metricsVariables.Add(Metric.GetEncodedMetricExpression(Constants.SECTOR_FUNCTION_IDENTIFIER, Constants.OBJECT_COUNT_CALCULATION_IDENTIFIER), sectorAggregatedResults.ObjectsCount);

			
			foreach (var (function, calculations) in sectorAggregatedResults.FunctionResults)
			{
				// Results stored under a null function are skipped.
				if (function == null) continue;
				var functionIdentifier = function.Identifier;

				// Add function's area
				metricsVariables.Add(Metric.GetEncodedMetricExpression(functionIdentifier, function.GetFuncitonAreaIdentifier()), calculations.Area);

				

				// A floor area variable, taken from TmpFloorArea, is emitted only for the
				// buildings function.
				if (function.Equals(ObjectFunction.BuildingsFunction))
				{
					metricsVariables.Add(Metric.GetEncodedMetricExpression(functionIdentifier, Constants.FLOOR_AREA_CALCULATION_IDENTIFIER), calculations.TmpFloorArea);
				}

				// Add all calculations
				foreach (var (calculation, value) in calculations.Calculations)
				{
					metricsVariables.Add(Metric.GetEncodedMetricExpression(functionIdentifier, calculation.Identifier), value);
				}
			}
			return metricsVariables;
		}
	}
}
