/*
 * Receives an object function from JSON with its type, color string, identifier and nested
 * variable and calculation lists, which Json.NET fills through the private setters marked with
 * JsonProperty.
 */
using System;
using System.Collections.Generic;
using Chameleon.MainCalculator.ObjectFunctions;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class ObjectFunctionV1: CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "type")]
        public ObjectTypeV1 Type { get; private set; }

        [JsonProperty(PropertyName = "color")]
        public string Color { get; private set; }

        [JsonProperty(PropertyName = "identifier")]
        public string Identifier { get; private set; }

        [JsonProperty(PropertyName = "variables")]
        public List<FunctionVariableV1> Variables { get; private set; }

        [JsonProperty(PropertyName = "calculations")]
        public List<FunctionCalculationV1> Calculations { get; private set; }
    }
}
