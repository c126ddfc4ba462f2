/*
 * One evaluated expression with its numeric result and any error message.
 */
using Chameleon.MainCalculator.ObjectFunctions;

namespace Chameleon.DataObjects
{
    public class FunctionCalculationResult
    {
        public ObjectFunctionCalculation Expression { get; set; }
        public double Result { get; set; }

        public string ErrorMessage { get; set; }
    }
}
