/*
 * Builds lists of land use entries from aggregated results, either from categories or from
 * functions. Both keep only area-dimension entries, copy the identifier, name and area, and sort
 * the result by area from largest to smallest. They differ only in where each entry's colour comes
 * from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;

namespace Chameleon.Export
{
    public class LandUseIterator
    {
        public string SectionName { get; set; }
        public List<ChartSectionIteratorItem> IteratorItems { get; set; }

        /// <summary>
        /// Colour comes from the category's layer in the document settings and falls back to a
        /// light grey when no layer is found. Categories with the buildings function use the
        /// buildings constant instead, even when a layer exists.
        /// </summary>
        public static List<ChartSectionIteratorItem> LandUseItemsFromCategoryResults(AggregatedCategoryResults aggregatedResults)
        {
            // Descending order puts the largest area first, so areas 120, 300 and 50 come out as
            // 300, 120, 50.
            List<ChartSectionIteratorItem> sectionIterator = aggregatedResults.CategoryResults
                .Where(o => o.Key.ObjectFunction.Type == ObjectDimension.Area)
                .Select(o => {
                    var colour = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetObjectCategoryLayer(o.Key.Id)?.Color ?? Color.FromArgb(242, 242, 242);
                    return new ChartSectionIteratorItem
                    {
                        Id = o.Key.Id,
                        Name = o.Key.Name,
                        Color = o.Key.ObjectFunction.Equals(ObjectFunction.BuildingsFunction) ? Constants.BUILDINGS_COLOR : colour,
                        Area = o.Value.Area
                    };
                })
                .OrderByDescending(o => o.Area)
                .ToList();
            
            return sectionIterator;
        }

        /// <summary>
        /// Filtering and ordering match the category version, but each entry takes the function's
        /// own colour with no fallback.
        /// </summary>
        public static List<ChartSectionIteratorItem> LandUseItemsFromFunctionResults(AggregatedCategoryResults aggregatedResults)
        {
            List<ChartSectionIteratorItem> sectionIterator = aggregatedResults.FunctionResults
                .Where(o => o.Key.Type == ObjectDimension.Area)
                .Select(o =>  new ChartSectionIteratorItem
                {
                    Id = o.Key.Id,
                    Name = o.Key.Name,
                    Color = o.Key.Color,
                    Area = o.Value.Area
                })
                .OrderByDescending(o => o.Area)
                .ToList();
            
            return sectionIterator;
        }
    }
}
