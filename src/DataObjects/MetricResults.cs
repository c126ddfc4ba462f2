/*
 * One metric's total with an optional goal, plus per-sector results keyed by layer id with
 * optional goals.
 */
using Chameleon.MainCalculator;
using System;
using System.Collections.Generic;

namespace Chameleon.DataObjects
{
    public class MetricResults
    {
        public Metric Metric { get; set; }
        public double TotalResult { get; set; }

        public double? TotalGoal { get; set; }

        public List<(Guid layerId, double calculation, double? goal)> SectorResults { get; set; }
    }
}
