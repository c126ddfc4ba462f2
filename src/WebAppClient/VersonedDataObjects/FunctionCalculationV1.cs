/*
 * Receives one calculation of an object function from JSON, with identifier and expression text,
 * plus inherited common name fields.
 */
using Chameleon.MainCalculator.ObjectFunctions;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class FunctionCalculationV1: CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "identifier")]
        public string Identifier { get; private set; }

        [JsonProperty(PropertyName = "expression")]
        public string Expression { get; private set; }
    }
}
