/*
 * Fixed planning and sizing ratios, shared as static readonly values.
 */
namespace Chameleon
{
    /// <summary>
    /// The fields are static readonly rather than const, so they are read at runtime and are not
    /// copied into other assemblies at compile time; changing one needs no rebuild of callers
    /// compiled against it.
    /// </summary>
    public static class ChameleonConstants
    {
        public static readonly double FloorHeight = 3.7;
        public static readonly double NettoAreaRatio = 0.9;
        public static readonly double ResidentialAreaPerFlat = 55;
        public static readonly double ResidentialCarsPerFlat = 1;
        public static readonly double ResidentialBikesPerFlat = 1.5;
        public static readonly double ResidentialTenantsPerFlat = 2.3;
        public static readonly double ResidentialStudentsPercentage = 0.07;
        public static readonly double OfficesM2PerPerson = 13;
        /// <summary>
        /// Names ending in Per1000m2 give a rate per 1,000 square metres, unlike the per-flat and
        /// per-person values above.
        /// </summary>
        public static readonly double OfficesCarsPer1000m2 = 5;
        public static readonly double OfficesBikesPer1000m2 = 0.15;
        public static readonly double ServicesM2PerPerson = 13;
        public static readonly double ServicesCarsPer1000m2 = 5;
        public static readonly double ServicesBikesPer1000m2 = 0.1;
        public static readonly double ParkingsRatio = 12.5;
        public static readonly double BikeParkingsRatio = 2;
        public static readonly double GreeneryAreaRatio = 1;
        public static readonly double SolarPanelsOutputEnergyPerM2 = 12.5;
        public static readonly double FarmsCropYieldPerM2 = 15;
        public static readonly double TreeCO2Comsumtion = 10;
    }
}
