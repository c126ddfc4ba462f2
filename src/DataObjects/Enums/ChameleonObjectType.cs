/*
 * The kinds of categorised objects. Each category reports its kind through Type.
 */
namespace Chameleon.DataObjects.Enums
{
    public enum ChameleonObjectType
    {
        Sector,
        Building,
        Parking,
        BikeParking,
        Greenery,
        Farm,
        SolarPanel,
        Tree,
    }
}
