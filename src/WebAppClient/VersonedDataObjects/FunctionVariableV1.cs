/*
 * Receives one object-function variable from JSON with its identifier and an optional default
 * value, null when the JSON omits it.
 */
using Chameleon.MainCalculator.ObjectFunctions;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class FunctionVariableV1: CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "identifier")]
        public string Identifier { get; private set; }

        [JsonProperty(PropertyName = "defaultValue")]
        public double? DefaultValue { get; private set; }
    }
}
