/*
 * Declares two callback signatures, each passing a building composition.
 */
namespace Chameleon.DataObjects.BuildingCompositions
{
    public delegate void CompositionNotifyDelegate(BuildingComposition composition);

    public delegate void CompositionTypeNotifyDelegate(BuildingComposition composition);

}
