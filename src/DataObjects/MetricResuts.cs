/*
 * Carries one metric's total result with an optional total goal, and a list of per-sector results
 * and optional goals.
 */
using Chameleon.MainCalculator;
using System;
using System.Collections.Generic;

namespace Chameleon.DataObjects
{
    public class MetricResuts
    {
        public Metric Metric { get; set; }
        public double TotalResult { get; set; }
        public double? TotalGoal { get; set; }
        public List<(Guid sectorId, double sectorResult, double? sectorGoal)> SectorResults { get; set; }
    }
}
