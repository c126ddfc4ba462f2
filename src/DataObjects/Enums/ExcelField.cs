using System;
using Microsoft.Office.Interop.Excel;

namespace Chameleon.DataObjects.Enums
{
    /// <summary>
    /// One row of the Excel export. Format receives the worksheet followed by two ints.
    /// </summary>
    public class ExcelField
    {
        /// <summary>
        /// The description as seen in the first column.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The function to retrieve the value.
        /// </summary>
        public Func<AreaCalculations, string> GetValue { get; set; }

        /// <summary>
        /// The function to format the value.
        /// </summary>
        public Action<Worksheet, int, int> Format { get; set; }
    }
}
