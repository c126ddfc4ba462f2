/*
 * Accumulates results per calculation, keyed by calculation, alongside an area.
 */
using Chameleon.MainCalculator.ObjectFunctions;
using System.Collections.Generic;

namespace Chameleon.DataObjects
{
    public class FunctionCalculations
    {
        public double TmpFloorArea { get; set; }
        public double Area { get; set; }

        public Dictionary<ObjectFunctionCalculation, double> Calculations { get; set; }

        public FunctionCalculations()
        {
            Calculations = new Dictionary<ObjectFunctionCalculation, double>();
        }

        /// <summary>
        /// A new key starts as NaN, and NaN results are skipped. The first real value replaces NaN
        /// and later ones add to it, so NaN, 2, 3 gives 5, while only NaNs leave NaN.
        /// </summary>
        public void AddCalculationResult(ObjectFunctionCalculation calculation, double result)
        {
            if (!Calculations.ContainsKey(calculation))
                Calculations.Add(calculation, double.NaN);


            if (double.IsNaN(result))
                return;

            if (double.IsNaN(Calculations[calculation]))
            {
                Calculations[calculation] = result;
            }
            else
            {
                Calculations[calculation] += result;
            }
        }
    }
}
