/*
 * Two comparison criteria for metric goals: lower than or higher than.
 */
namespace Chameleon.DataObjects;

public enum MetricGoalCriteriaType
{
    LOWER_THAN, HIGHER_THAN
}
