/*
 * Maps the V1 criteria enum onto the current one. LOWER_THAN and HIGHER_THAN map across; any other
 * value throws.
 */
using Chameleon.WebAppClient.VersonedDataObjects;


namespace Chameleon.DataObjects
{
    public static class MetricGoalCriteriaTypeParser
    {
        public static MetricGoalCriteriaType Parse(MetricGoalCriteriaTypeV1 v1)
        {
            if (v1 == MetricGoalCriteriaTypeV1.LOWER_THAN)
                return MetricGoalCriteriaType.LOWER_THAN;

            if (v1 == MetricGoalCriteriaTypeV1.HIGHER_THAN)
                return MetricGoalCriteriaType.HIGHER_THAN;

            throw new System.Exception("Unsuported MetricGoalCriteriaType enum type v1");
        }
    }
}
