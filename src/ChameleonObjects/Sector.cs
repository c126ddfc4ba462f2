/*
 * Represents a whole sector. It carries the sector's name and area and adds the area to the sector
 * totals. Its panel is built from the sector's entry in the plugin's current analysis result
 * rather than from its own fields. It draws no viewport flag.
 */
using System.Linq;
using Rhino.DocObjects;
using Rhino.UI.Controls;
using Chameleon.ChameleonCategories._2d;
using Chameleon.DataObjects;
using Chameleon.UI.Builders.ObjectSections;
using System.Drawing;
using Rhino.Display;

namespace Chameleon.ChameleonObjects
{
    public class Sector : ChameleonObject
    {
        #region Section controls

        private static SectorObjectInfo _sectorInfoSection = new SectorObjectInfo(false);

        #endregion

        /// <summary>
        /// A shared instance built from default calculation data, with no category and no name.
        /// </summary>
        public static Sector Empty = new Sector(new ObjectCalculationResult(), null, null);
        
        public Sector (ObjectCalculationResult data, SectorCategory category, string name) : base(data, category)
        {
            SectorArea = data.Area;
            SectorName = name;

        }
        public double SectorArea { get; }
        public string SectorName { get; set; }

        public override void Aggreagate(AreaCalculations result)
        {
            result.SectorArea += SectorArea;
        }

        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            // The matching result is found by SectorId; when nothing matches, FirstOrDefault
            // yields null and the panel receives that null.
            var sector = plugIn.CurrentAnalysisResult.SectorResults.FirstOrDefault(o => o.SectorId == this.SectorId);
            _sectorInfoSection.UpdateObjectInfo(sector, 0, false);

            holder.Add(_sectorInfoSection);
        }

        public override void UpdateInfoSection()
        {
            // Reads the plugin through its static Instance, because no plugin is passed to this
            // method.
            var sector = ChameleonPlugIn.Instance.CurrentAnalysisResult.SectorResults.FirstOrDefault(o => o.SectorId == this.SectorId);
            _sectorInfoSection.UpdateObjectInfo(sector, 0, false);
        }

        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {

        }
    }
}
