/*
 * Holds one data response from the web app: projects, object functions, metrics, accounts and the
 * current plug-in version number.
 */
using System.Collections.Generic;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
    public class DataResponseV1
    {
        public List<ProjectV1> Projects { get; set; }

        public List<ObjectFunctionV1> ObjectFunctions { get; set; }

        public List<MetricV1> Metrics { get; set; }

        public List<TeamV1> Accounts { get; set; }

        public string CurrentPlugInVersionNumber { get; set; }
    }
}
