/*
 * Adds to the common fields an account id string and two category lists, one of simple and one of
 * composed categories, read from camelCase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class ProjectV1 : CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "accountId")]
        public string AccountId { get; private set; }

        [JsonProperty(PropertyName = "simpleCategories")]
        public List<SimpleCategoryV1> SimpleCategories { get; private set; }

        [JsonProperty(PropertyName = "composedCategories")]
        public List<ComposedCategoryV1> ComposedCategories { get; private set; }
    }
}
