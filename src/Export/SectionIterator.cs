/*
 * Wraps either one category or one object function from an analyzer's total aggregated results as
 * an export section, carrying its name, dimension type, color and total calculations. The two
 * static factories build one section per key in the totals' function or category results, skipping
 * the buildings entry and sorting by key. A category section takes its color from the category's
 * layer in the document settings, and a function section takes the function's own color.
 * GetSectorCalculatedResults later looks up the same key in another aggregated result set.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Chameleon.Export
{
  public class SectionIterator
  {
    private ObjectFunction _objectFunction;
    private SimpleCategory _category;

    public static List<SectionIterator> FromFunctionAggregationResults(AnalyzerResults analyzerResults)
    {
      var totalAggregatedResult = analyzerResults.GetTotalResults();
      // The buildings function is filtered out, and ordering uses the key type's default comparer.
      return totalAggregatedResult.FunctionResults.Where((o) => o.Key != ObjectFunction.BuildingsFunction).OrderBy((o) => o.Key)
        .Select((o) => new SectionIterator(totalAggregatedResult, o.Key)).ToList();
    }

    public static List<SectionIterator> FromCategoryAggregationResults(AnalyzerResults analyzerResults)
    {
      var totalAggregatedResult = analyzerResults.GetTotalResults();
      return totalAggregatedResult.CategoryResults.Where((o) => o.Key != SimpleCategory.BuildingsCategory).OrderBy((o) => o.Key)
        .Select((o) => new SectionIterator(totalAggregatedResult, o.Key)).ToList();
    }

    public string Name { get; private set; }
    public ObjectDimension Type { get; private set; }
    public FunctionCalculations SectionFunctionCalculations { get; private set; }
    public Color Color { get; private set; }

    public SectionIterator(AggregatedCategoryResults totalAggregatedResult, SimpleCategory category)
    {
      _category = category;
      Name = category.Name;
      Type = category.ObjectFunction.Type;
      // The totals that the factories pass in always contain this key, because the factories
      // enumerate that same dictionary.
      SectionFunctionCalculations = totalAggregatedResult.CategoryResults[category];

      var layer = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetObjectCategoryLayer(category.Id);
      // If the settings return no layer, the section falls back to a light grey of 242,242,242.
      Color = layer?.Color ?? Color.FromArgb(242, 242, 242);

    } 

    public SectionIterator(AggregatedCategoryResults totalAggregatedResult, ObjectFunction objectFunction)
    {
      _objectFunction = objectFunction;
      Name = objectFunction.Name;
      Type = objectFunction.Type;
      Color = objectFunction.Color;

      SectionFunctionCalculations = totalAggregatedResult.FunctionResults[objectFunction];
    }

    public FunctionCalculations GetSectorCalculatedResults(AggregatedCategoryResults categoryResults)
    {
      // Only the category constructor sets _category, so a null here means the section was built
      // from a function; a key missing from the given results yields null rather than throwing.
      if (_category != null)
        return categoryResults.CategoryResults.ContainsKey(_category) ? categoryResults.CategoryResults[_category] : null;
      else
        return categoryResults.FunctionResults.ContainsKey(_objectFunction) ? categoryResults.FunctionResults[_objectFunction] : null;
    }

  }
}
