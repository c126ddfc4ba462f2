/*
 * One category's area together with its per-function calculation results.
 */
using System.Collections.Generic;
using Chameleon.MainCalculator.ObjectCategories;

namespace Chameleon.DataObjects
{
    public class CategoryCalculationsResult
    {
        public SimpleCategory Category { get; set; }
        public double Area { get; set; }
        public List<FunctionCalculationResult> Calculations { get; set; }
    }
}
