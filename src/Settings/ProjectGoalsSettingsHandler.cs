/*
 * Carries four project goal numbers and copies them to and from a Rhino ArchivableDictionary under
 * fixed string keys; WriteToDictionary always writes all four and ReadFromDictionary reads back
 * the same keys, so a write followed by a read round-trips the values.
 */
using Rhino.Collections;

namespace Chameleon.Settings
{
    public class ProjectGoalsSettingsHandler
    {
        public double TotalAreaGoal { get; set; }
        public double TotalAreaNettoGoal { get; set; }
        public double TotalDensityGoal { get; set; }
        public double TotalFloorSpaceIndexGoal { get; set; }
        private readonly string _totalAreaGoal = "TotalAreaGoal";
        private readonly string _totalAreaNettoGoal = "TotalAreaNettoGoal";
        /// <summary>
        /// The density goal is saved under this key, and the floor space index goal under the next
        /// one.
        /// </summary>
        private readonly string _totalIntensityGoal = "TotalIntensityGoal";
        private readonly string _totalFloorSpaceIndexGoal = "TotalFloorSpaceIndex";
        public ProjectGoalsSettingsHandler()
        {
        }
        public void ReadFromDictionary(ArchivableDictionary dict)
        {
            // A missing key leaves the property at its current value (0 on a fresh instance); a
            // stored value that is not a boxed double makes the cast throw.
            if (dict.ContainsKey(_totalAreaGoal))
                TotalAreaGoal = (double)dict[_totalAreaGoal];
            if (dict.ContainsKey(_totalAreaNettoGoal))
                TotalAreaNettoGoal = (double)dict[_totalAreaNettoGoal];
            if (dict.ContainsKey(_totalIntensityGoal))
                TotalDensityGoal = (double)dict[_totalIntensityGoal];
            if (dict.ContainsKey(_totalFloorSpaceIndexGoal))
                TotalFloorSpaceIndexGoal = (double)dict[_totalFloorSpaceIndexGoal];
        }

        public void WriteToDictionary(ArchivableDictionary dict)
        {
            dict.Set(_totalAreaGoal, TotalAreaGoal);
            dict.Set(_totalAreaNettoGoal, TotalAreaNettoGoal);
            dict.Set(_totalIntensityGoal, TotalDensityGoal);
            dict.Set(_totalFloorSpaceIndexGoal, TotalFloorSpaceIndexGoal);
        }
    }
}
