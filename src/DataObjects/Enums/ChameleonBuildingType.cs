/*
 * Floor use types. GetFloorHeight maps each one to its own configured height.
 */
namespace Chameleon.DataObjects.Enums
{
    public enum ChameleonBuildingType
    {
        Residential = 0,
        Office = 1,
        Service = 2
    }
}
