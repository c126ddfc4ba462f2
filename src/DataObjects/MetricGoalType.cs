/*
 * Metric goal kinds: none, a constant value, or a calculated one.
 */
namespace Chameleon.DataObjects;

public enum MetricGoalType
{
    NONE, CONSTANT, CALCULATED
}
