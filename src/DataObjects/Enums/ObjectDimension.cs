/*
 * Three dimension kinds for objects: building, area or point.
 */
namespace Chameleon.DataObjects.Enums;

public enum ObjectDimension
{
     Building,
     Area,
     Point
}
