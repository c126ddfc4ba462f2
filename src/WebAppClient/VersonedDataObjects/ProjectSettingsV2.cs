/*
 * Has no JSON attributes, so its properties bind by their own names. Goal values may be null, and
 * goals and hidden flags are keyed by Guid.
 */
using System;
using System.Collections.Generic;
using Chameleon.DataObjects;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class ProjectSettingsV2
    {
        public List<DesignVersion> Versions { get; set; }
        public Guid CurrentDesignVersionId { get; set; }
        public Dictionary<Guid, double?> MetricsGoalSetting { get; set; }
        public Dictionary<Guid, bool> MetricsHiddenSetting { get; set; }
    }
}
