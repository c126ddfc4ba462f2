/*
 * Maps each ObjectTypeV1 value (Area, Building, Point) to the matching ObjectDimension and throws
 * for any other value.
 */
using System;
using Chameleon.WebAppClient.VersonedDataObjects;

namespace Chameleon.DataObjects.Enums
{
	public static class ObjectDimensionParser
	{
		public static ObjectDimension Parse(ObjectTypeV1 v1)
		{
			return v1 switch
			{
				ObjectTypeV1.Area => ObjectDimension.Area,
				ObjectTypeV1.Building => ObjectDimension.Building,
				ObjectTypeV1.Point => ObjectDimension.Point,
				_ => throw new Exception("Unsuported ObjectDimension enum type v1"),
			};
		}
	}
}
