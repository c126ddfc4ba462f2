/*
 * Receives an account from JSON by id, name and isTeam flag; IsTeam stays false when the key is
 * absent.
 */
using Newtonsoft.Json;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class TeamV1
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; private set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; private set; }

        [JsonProperty(PropertyName = "isTeam")]
        public bool IsTeam { get; private set; }
    }
}
