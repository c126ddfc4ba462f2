/*
 * Describes one exported section of numeric results. NumericSectionIterator carries the section's
 * name, object count and sector area from an AggregatedCategoryResults, plus a list of items built
 * either per object function or per category. Each item copies its name, dimension type, color and
 * FunctionCalculations from the same aggregated results. GetSectorCalculatedResults takes an item
 * from one section and finds the matching item's calculations in this section. Matching is by
 * category, or by object function for function-based items.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;

namespace Chameleon.Export
{
    public class NumericSectionIterator
    {
        public string SectionName { get; private set; }
        public int ObjectsCount { get; private set; }
        public double SectorsArea { get; private set; }
        public List<NumericSectionIteratorItem> IteratorItems { get; set; }
        public NumericSectionIterator(string sectionName, AggregatedCategoryResults categoryResults, List<NumericSectionIteratorItem> iteratorItems)
        {
            SectionName = sectionName;
            ObjectsCount = categoryResults.ObjectsCount;
            SectorsArea = categoryResults.SectorsArea;
            IteratorItems = iteratorItems;
        }

        /// <summary>
        /// Returns null when this section has no matching item, e.g. when a function appears in
        /// another section but not in this one.
        /// </summary>
        public FunctionCalculations GetSectorCalculatedResults(NumericSectionIteratorItem iteratorItem)
        {
            var iterator = IteratorItems.FirstOrDefault(o => o.IsMatching(iteratorItem));
            return iterator?.SectionFunctionCalculations;
        }
    }
    public class NumericSectionIteratorItem
    {
        public string Name { get; private set; }
        public ObjectDimension Type { get; private set; }
        public FunctionCalculations SectionFunctionCalculations { get; private set; }
        public Color Color { get; private set; }
        public ObjectFunction ObjectFunction { get; private set; }
        public SimpleCategory Category { get; private set; }

        /// <summary>
        /// Building functions are left out. Keys come from FunctionResults itself, so the
        /// constructor's lookup into the same dictionary finds each one.
        /// </summary>
        public static List<NumericSectionIteratorItem> NumericItemsFromFunctionResults(AggregatedCategoryResults aggregatedResults)
        {
            return aggregatedResults.FunctionResults
                .Where(o => o.Key != ObjectFunction.BuildingsFunction)
                .OrderBy(o => o.Key)
                .Select(o => new NumericSectionIteratorItem(aggregatedResults, o.Key))
                .ToList();
        }

        /// <summary>
        /// Same as the function variant, but over categories and leaving out the buildings
        /// category.
        /// </summary>
        public static List<NumericSectionIteratorItem> NumericItemsFromCategoryResults(AggregatedCategoryResults aggregatedResults)
        {
            return aggregatedResults.CategoryResults
                .Where(o => o.Key != SimpleCategory.BuildingsCategory)
                .OrderBy(o => o.Key)
                .Select(o => new NumericSectionIteratorItem(aggregatedResults, o.Key))
                .ToList();
        }

        public NumericSectionIteratorItem(AggregatedCategoryResults aggregatedResults, SimpleCategory category)
        {
            Category = category;
            Name = category.Name;
            Type = category.ObjectFunction.Type;
            SectionFunctionCalculations = aggregatedResults.CategoryResults[category];
            var categoryLayer = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetObjectCategoryLayer(category.Id);
            // A category without a layer gets light gray (242, 242, 242).
            Color =  categoryLayer?.Color ?? Color.FromArgb(242, 242, 242);
        }
        /// <summary>
        /// Function items leave Category null, which IsMatching uses to tell the two kinds apart.
        /// </summary>
        public NumericSectionIteratorItem(AggregatedCategoryResults aggregatedResults, ObjectFunction objectFunction)
        {
            ObjectFunction = objectFunction;
            Name = objectFunction.Name;
            Type = objectFunction.Type;
            Color = objectFunction.Color;
            SectionFunctionCalculations = aggregatedResults.FunctionResults[objectFunction];
        }

        public bool IsMatching(NumericSectionIteratorItem item)
        {
            // A function-based argument is compared by ObjectFunction and a category-based one by
            // Category; category items leave ObjectFunction null.
            if (item.Category == null)
                return ObjectFunction == item.ObjectFunction;

            return item.Category == Category;
        }
    }
}
