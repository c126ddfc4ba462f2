/*
 * Built from a TeamV1 or by Json.NET. [JsonProperty] lets the serializer fill the private setters
 * via the private constructor.
 */
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;

namespace Chameleon.DataObjects
{
    public class Team
    {
        [JsonProperty]
        public string Id { get; private set; }
        [JsonProperty]
        public string Name { get; private set; }
        [JsonProperty]
        public bool IsTeam { get; private set; }



        public Team(TeamV1 v1)
        {
            Id = v1.Id;
            Name = v1.Name;
            IsTeam = v1.IsTeam;
        }

        [JsonConstructor]
        private Team()
        {
        }
    }
}
