/*
 * Holds one land use entry for export: an identifier, a display name, a colour and an area. The
 * iterator builders set these fields, and the sheet exporter reads them.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.MainCalculator.ObjectFunctions;
using Microsoft.Office.Interop.Excel;

namespace Chameleon.Export
{
    public class ChartSectionIteratorItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }
        public double Area { get; set; }
    }
}
