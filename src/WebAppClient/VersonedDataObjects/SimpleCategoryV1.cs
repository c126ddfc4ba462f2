/*
 * Floor height and variable values are nullable, but ObjectFunctionId is a plain Guid, so a record
 * without that key still gets a value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class SimpleCategoryV1 : CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "floorHeight")]
        public double? FloorHeight { get; private set; }

        [JsonProperty(PropertyName = "objectFunctionId")]
        public Guid ObjectFunctionId { get; private set; }

        [JsonProperty(PropertyName = "variableValues")]
        public List<CategoryVariableValueV1> VariableValues { get; private set; }
    }

    /// <summary>
    /// Pairs a variable identifier string with a nullable value; a missing value stays null, not
    /// zero.
    /// </summary>
    public class CategoryVariableValueV1
    {
        [JsonProperty(PropertyName = "variableIdentifier")]
        public string VariableIdentifier { get; private set; }

        [JsonProperty(PropertyName = "variableValue")]
        public double? VariableValue { get; private set; }
    }
}
