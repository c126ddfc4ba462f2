/*
 * Turns analyzer results into export sections. The first section, "Total results", holds each
 * metric's name, color, goal type, total goal and total value. Then comes one section per named
 * sector, ordered by that sector's current calculation name, and last an "Out of sector" section
 * when any result is keyed by the empty Guid. Every section lists its items in the order of
 * analyzerResults.MetricsResults, so item k of each section belongs to the same metric. The sheet
 * exporter takes names and colors only from the first section, so sector items leave them unset.
 */
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;

namespace Chameleon.Export
{
    public class MetricsIterator
    {
        public string SectionName { get; set; }
        public List<MetricIteratorItem> MetricItems { get; set; }

        public static List<MetricsIterator> MetricItemsFromAggregatedResults(AnalyzerResults analyzerResults)
        {
            List<MetricsIterator> result = new List<MetricsIterator>()
                                           {
                                               new MetricsIterator()
                                               {
                                                   SectionName = "Total results",
                                                   MetricItems = analyzerResults.MetricsResults.Select(o => new MetricIteratorItem()
                                                       { MetricName = o.Metric.Name, Color = o.Metric.Color, MetricGoalType = o.Metric.GoalType, MetricGoal = o.TotalGoal, MetricValue = o.TotalResult }).ToList()
                                               }
                                           };

            // Sector results are keyed by sector Guid; Guid.Empty groups results outside any
            // sector and is split off below.
            var sectorsResults = analyzerResults.GetSectorsResults();
            sectorsResults.Where(o => o.Key != Guid.Empty).OrderBy(o => ChameleonPlugIn.Instance.GetCurrentSectorCalculation(o.Key).Name).ToList().ForEach(sectorResult =>
            {
                result.Add(new MetricsIterator()
                {
                    SectionName = ChameleonPlugIn.Instance.GetCurrentSectorCalculation(sectorResult.Key).Name,
                    MetricItems = analyzerResults.MetricsResults.Select(metricsResults =>
                    {
                        // Looks up this sector in the metric's per-sector tuples, where Item1 is
                        // the sector key, Item2 the value and Item3 a nullable sector goal.
                        var metricSectorResult = metricsResults.SectorResults.FirstOrDefault(sectorResultItem => sectorResultItem.Item1 == sectorResult.Key);
                        return new MetricIteratorItem()
                        {
                            MetricGoal = metricSectorResult.Item3 ?? metricsResults.TotalGoal,
                            MetricValue = metricSectorResult.Item2,
                            MetricGoalType = metricsResults.Metric.GoalType
                        };
                    }).ToList()
                });
            });

            var noneSectorResults = sectorsResults
                .Where(o => o.Key == Guid.Empty);

            if (noneSectorResults.Any())
                result.Add(new MetricsIterator()
                {
                    SectionName = "Out of sector",
                    MetricItems = analyzerResults.MetricsResults.Select(metricsResults =>
                    {
                        var metricSectorResult = metricsResults.SectorResults.FirstOrDefault(sectorResultItem => sectorResultItem.Item1 == Guid.Empty);
                        return new MetricIteratorItem()
                        {
                            MetricGoal = metricSectorResult.Item3,
                            MetricValue = metricSectorResult.Item2,
                            MetricGoalType = metricsResults.Metric.GoalType
                        };
                    }).ToList()
                });


            return result;
        }
    }

    /// <summary>
    /// One metric's value and goal within a section; MetricName and Color are filled only in the
    /// total section.
    /// </summary>
    public class MetricIteratorItem
    {
        public string MetricName { get; set; }
        public double? MetricGoal { get; set; }
        public double? MetricValue { get; set; }
        public MetricGoalType MetricGoalType { get; set; }
        public Color Color { get; set; }
    }
}
