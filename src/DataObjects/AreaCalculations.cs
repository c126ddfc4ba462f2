/*
 * Holds one result set for a sector or category, and derives totals, ratios and height extremes
 * from it on every read. PerCategoryResults pairs a category with an empty AreaCalculations for
 * callers to fill. PerSectorResults fills its own SectorResult when it is built, by passing it to
 * the sector's Aggreagate. A null sector marks the row of total results. A sector whose id is
 * Guid.Empty collects objects outside every sector, and sorting places that row after the named
 * sectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.ChameleonObjects;

namespace Chameleon.DataObjects
{
    // --- DATA OBJECTS ---
    public class AreaCalculations
    {
        // --- RESULTS ---
        public double SectorArea { get; set; }
        /// <summary>
        /// Footprint area is the numerator of SectorCoveragePercentage and the divisor of
        /// SectorDensity.
        /// </summary>
        public double SectorFootprintArea { get; set; }
        public int SectorBuildingsCount { get; set; }

        public double SectorGreeneryArea { get; set; }
        public int SectorTreesCount { get; set; }
        public double SectorTreesCO2Consumption { get; set; }

        public double SectorFarmsArea { get; set; }
        public double SectorFarmFoodProduction { get; set; }

        public double SectorSolarPanelsArea { get; set; }
        public double SectorSolarPanelsEnergyProduction { get; set; }

        public double SectorCo2Consumption { get; set; }

        public double SectorParkingsAbovegroundArea { get; set; }
        public double SectorParkingsAbovegroundCount { get; set; }

        public double SectorParkingsUndergroundArea { get; set; }
        public double SectorParkingsUndergroundCount { get; set; }

        public double SectorBikeParkingsArea { get; set; }
        public double SectorBikeParkingsCount { get; set; }

        public double SectorBuildingsInvestment { get; set; }
        public double SectorBuildingsProfit { get; set; }

        public double SectorResidentialArea { get; set; }
        public double SectorResidentialAreaNetto { get; set; }
        public int SectorResidentialFloorsCount { get; set; }
        public double SectorResidentialFlatsCount { get; set; }
        public double SectorResidentialResidents { get; set; }
        public double SectorResidentialParkingsNeed { get; set; }
        public double SectorResidentialBikeParkingsNeed { get; set; }
        public double SectorResidentialStudents { get; set; }
        /// <summary>
        /// Null means no height is recorded for this use, and SectorLowestBuilding and
        /// SectorHighestBuilding skip null values.
        /// </summary>
        public double? SectorResidentialMinHeight { get; set; }
        public double? SectorResidentialMaxHeight { get; set; }

        public double SectorServicesArea { get; set; }
        public double SectorServicesAreaNetto { get; set; }
        public int SectorServicesFloorsCount { get; set; }
        public double SectorServicesParkingsNeed { get; set; }
        public double SectorServicesBikeParkingsNeed { get; set; }
        public double SectorServicesWorkers { get; set; }
        public double? SectorServicesMinHeight { get; set; }
        public double? SectorServicesMaxHeight { get; set; }

        public double SectorOfficesArea { get; set; }
        public double SectorOfficesAreaNetto { get; set; }
        public int SectorOfficesFloorsCount { get; set; }
        public double SectorOfficesParkingsNeed { get; set; }
        public double SectorOfficesBikeParkingsNeed { get; set; }
        public double SectorOfficesWorkers { get; set; }
        public double? SectorOfficesMinHeight { get; set; }
        public double? SectorOfficesMaxHeight { get; set; }

        // --- SUMS ---
        public double SectorFloorArea => SectorResidentialArea + SectorOfficesArea + SectorServicesArea;
        public double SectorFloorAreaNetto => SectorResidentialAreaNetto + SectorOfficesAreaNetto +
                                              SectorServicesAreaNetto;
        public double SectorWorkers => SectorOfficesWorkers + SectorServicesWorkers;
        public double SectorParkingsNeeded => SectorResidentialParkingsNeed + SectorOfficesParkingsNeed
                                                                            + SectorServicesParkingsNeed;
        public double SectorBikeParkingsNeeded => SectorResidentialBikeParkingsNeed + SectorOfficesBikeParkingsNeed
                                                                                    + SectorServicesBikeParkingsNeed;

        public double SectorParkingsArea => SectorParkingsAbovegroundArea + SectorParkingsUndergroundArea;
        public double SectorParkingsCount => SectorParkingsAbovegroundCount + SectorParkingsUndergroundCount;

        // --- RATIOS ---
        public double SectorCoveragePercentage => (SectorArea == 0) ? 0
                                                     : SectorFootprintArea / SectorArea * 100;

        /// <summary>
        /// This is floor area per unit of footprint: 750 of floor area over a 250 footprint gives
        /// 3. A zero footprint returns 0.
        /// </summary>
        public double SectorDensity => (SectorFootprintArea == 0) ? 0
                                            : SectorFloorArea / SectorFootprintArea;

        /// <summary>
        /// This is floor area per unit of sector area: 750 over 1000 gives 0.75. A zero sector area
        /// returns 0.
        /// </summary>
        public double SectorFloorSpaceIndex => (SectorArea == 0) ? 0
                                                   : SectorFloorArea / SectorArea;

        public double SectorGreeneryPercentage => (SectorArea == 0) ? 0
                                                      : SectorGreeneryArea / SectorArea * 100;
        public double? SectorLowestBuilding
        {
            get
            {
                // A comparison with a null double? is false, so a null height never replaces a
                // value already found. Example: residential null, offices 12, services 9 gives
                // null, then 12, then 9, since 12 > 9. The result is null only when all three are
                // null.
                double? lowest = SectorResidentialMinHeight;
                if (lowest == null || lowest > SectorOfficesMinHeight) lowest = SectorOfficesMinHeight;
                if (lowest == null || lowest > SectorServicesMinHeight) lowest = SectorServicesMinHeight;
                return lowest;
            }
        }

        public double? SectorHighestBuilding
        {
            get
            {
                // This mirrors SectorLowestBuilding: maxima of 20, null and 35 give 20, then stay
                // 20 because 20 < null is false, then become 35.
                double? highest = SectorResidentialMaxHeight;
                if (highest == null || highest < SectorOfficesMaxHeight) highest = SectorOfficesMaxHeight;
                if (highest == null || highest < SectorServicesMaxHeight) highest = SectorServicesMaxHeight;
                return highest;
            }
        }
    }

    /// <summary>
    /// Each instance starts with an empty AreaCalculations for its category. Lists of these sort
    /// alphabetically by category name.
    /// </summary>
    public class PerCategoryResults : IComparable<PerCategoryResults>
    {
        public Chameleon.ChameleonCategories.ChameleonCategory Category;

        public PerCategoryResults(Chameleon.ChameleonCategories.ChameleonCategory category)
        {
            Category = category;
            CategoryResult = new AreaCalculations();
        }

        public AreaCalculations CategoryResult { get; set; }

        /// <summary>
        /// Compares names through string.CompareTo, which follows the current culture.
        /// </summary>
        public int CompareTo(PerCategoryResults other)
        {
            // Both this Category and other.Category must be non-null, because the Name lookup
            // dereferences both.
            return Category.Name.CompareTo(other.Category.Name);
        }
    }

    public class PerSectorResults : IComparable<PerSectorResults>
    {
        private Sector _sector;

        public PerSectorResults(Sector sector)
        {
            // SectorResult must exist before Aggreagate runs, because the sector writes its values
            // into this object. With a null sector the results keep their default zeros until
            // something else sets them.
            SectorResult = new AreaCalculations();
            CategoryResults = new List<PerCategoryResults>();
            _sector = sector;

            if (sector != null)
            {
                sector.Aggreagate(SectorResult);
            }
        }

        public List<PerCategoryResults> CategoryResults
        {
            get;
            set;
        }

        public AreaCalculations SectorResult
        {
            get;
            set;
        }

        /// <summary>
        /// A null sector is how the row of total results is built.
        /// </summary>
        public bool IsTotalResults => _sector == null;

        /// <summary>
        /// For the totals row the null-conditional gives null, which does not equal Guid.Empty, so
        /// this stays false there.
        /// </summary>
        public bool IsNotInSectorResults => _sector?.SectorId == Guid.Empty;

        public Guid? SectorId => _sector?.SectorId;

        /// <summary>
        /// This builds a new filtered list on every read, so adding to the returned list does not
        /// change CategoryResults.
        /// </summary>
        public List<PerCategoryResults> BuildingsCategoryResults =>
            CategoryResults.Where(o => o.Category.Type == Chameleon.DataObjects.Enums.ChameleonObjectType.Building).ToList();

        public string SectorName
        {
            get
            {
                if (IsTotalResults) return "Total results";
                if (IsNotInSectorResults) return "Not in sector";
                return _sector.SectorName;
            }
        }

        /// <summary>
        /// This needs a row built from a sector; on the totals row _sector is null.
        /// </summary>
        public void RenameSector(string name)
        {
            _sector.SectorName = name;
        }

        public int CompareTo(PerSectorResults other)
        {
            // The not-in-sector row sorts after every other row. When both rows have Guid.Empty
            // this still returns 1. This line reads _sector directly, so the instance being
            // compared must have a sector.
            if (_sector.SectorId == Guid.Empty) return 1;
            if (other.SectorId == Guid.Empty) return -1;
            // The totals row has a null SectorId, which passes the check above, so it sorts by its
            // fixed name "Total results" with the culture-aware string CompareTo.
            return SectorName.CompareTo(other.SectorName);
        }
    }
    
}
