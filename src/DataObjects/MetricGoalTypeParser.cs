/*
 * Maps the V1 metric goal type onto the current enum value by value. NONE, CONSTANT and CALCULATED
 * map across; anything else throws.
 */
using Chameleon.WebAppClient.VersonedDataObjects;
using System;

namespace Chameleon.DataObjects
{
    public static class MetricGoalTypeParser
    {
        public static MetricGoalType Parse(MetricGoalTypeV1 v1)
        {
            if(v1 == MetricGoalTypeV1.NONE)
                return MetricGoalType.NONE;

            if (v1 == MetricGoalTypeV1.CONSTANT)
                return MetricGoalType.CONSTANT;

            if (v1 == MetricGoalTypeV1.CALCULATED)
                return MetricGoalType.CALCULATED;

            throw new Exception("Unsuported MetricGoalType enum type v1");
        }
    }
}
