/*
 * Versioned copies of the metric goal and object type enums, with the same members.
 */
namespace Chameleon.WebAppClient.VersonedDataObjects;

public enum MetricGoalTypeV1
{
    NONE, CONSTANT, CALCULATED
}

public enum MetricGoalCriteriaTypeV1
{
    LOWER_THAN, HIGHER_THAN
}

public enum ObjectTypeV1
{
    Building,
    Area,
    Point
}
