using System.Drawing;

namespace Chameleon.DataObjects
{
    public static class Constants
    {
        /// <summary>
        /// Replaces '.' in expression text, as the expression parser takes no dot in a variable name.
        /// </summary>
        public static readonly string EXPRESSION_DOT_EQUIVALENT = "___CHAMELEON___";
        public static readonly string AREA_CALCULATION_IDENTIFIER = "area";
        public static readonly string FLOOR_AREA_CALCULATION_IDENTIFIER = "floor_area";
        public static readonly string OBJECT_COUNT_CALCULATION_IDENTIFIER = "objectsCount";



        /// <summary>
        /// Reserved function identifiers for sectors and buildings.
        /// </summary>
        public static readonly string SECTOR_FUNCTION_IDENTIFIER = "SECTOR";
        public static readonly string BUILDINGS_FUNCTION_IDENTIFIER = "BUILDINGS";

        public static readonly Color BUILDINGS_COLOR = Color.DarkSlateGray;
    }
}
