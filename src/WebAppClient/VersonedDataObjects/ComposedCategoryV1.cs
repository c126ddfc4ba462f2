using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class ComposedCategoryV1 : CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "buildingComposition")]
        public List<CompositionItemV1> BuildingComposition { get; private set; }
    }

    // One floor group of a composition, bottom first; a null FloorsCount marks the filling item.
    public class CompositionItemV1
    {
        [JsonProperty(PropertyName = "categoryId")]
        public Guid? CategoryId { get; private set; }

        [JsonProperty(PropertyName = "floorsCount")]
        public int? FloorsCount { get; private set; }

        [JsonProperty(PropertyName = "floorHeight")]
        public double? FloorHeight { get; private set; }
    }
}
