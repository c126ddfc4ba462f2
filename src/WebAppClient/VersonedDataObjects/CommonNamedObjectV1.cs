/*
 * Base of the web app's JSON records. Because of the JsonProperty attributes, Newtonsoft fills the
 * private setters from camelCase keys, so the objects cannot be changed once they are read.
 */
using System;
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class CommonNamedObjectV1
    {
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; private set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; private set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; private set; }

        [JsonProperty(PropertyName = "createdAt")]
        public DateTime CreatedAt { get; private set; }
    }
}
