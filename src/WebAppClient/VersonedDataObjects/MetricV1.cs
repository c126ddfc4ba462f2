/*
 * Receives a metric definition from JSON: owning account, expression, color text, goal type and
 * optional goal criteria, default goal and dynamic goal.
 */
namespace Chameleon.WebAppClient.VersonedDataObjects
{
	using Chameleon.MainCalculator.ObjectFunctions;
	using Newtonsoft.Json;

    public class MetricV1: CommonNamedObjectV1
    {
    	/// <summary>
    	/// The JSON key is userId, yet it fills AccountId.
    	/// </summary>
    	[JsonProperty(PropertyName = "userId")]
    	public string AccountId { get; set; }


        [JsonProperty(PropertyName = "expression")]
        public string Expression { get; set; }

        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }

        [JsonProperty(PropertyName = "goalType")]
        public MetricGoalTypeV1 GoalType { get; private set; }

        /// <summary>
        /// Nullable, so a missing criteria type stays null.
        /// </summary>
        [JsonProperty(PropertyName = "goalCriteriaType")]
        public MetricGoalCriteriaTypeV1? GoalCriteriaType { get; private set; }

        [JsonProperty(PropertyName = "defaultGoal")]
        public double? DefaultGoal { get; private set; }

        [JsonProperty(PropertyName = "dynamicGoal")]
        public string DynamicGoal { get; private set; }
    }
}
