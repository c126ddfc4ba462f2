/*
 * Counts a single tree. Each tree adds one to the sector's tree count and adds the category's
 * per-tree CO2 figure to the sector's CO2 total, regardless of its area.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.UI.Controls;
using Chameleon.ChameleonCategories._1d;
using Chameleon.DataObjects;
using Chameleon.UI.Builders.ObjectSections;
using Rhino.DocObjects;

namespace Chameleon.ChameleonObjects
{
    public class Tree : ChameleonObject
    {
        #region Section controls

        private static TreeObjectInfo _treeInfoSection = new TreeObjectInfo();

        #endregion

        public Tree(ObjectCalculationResult data, TreeCategory category) : base(data, category)
        {
            // Copied from the category, so every tree of one category carries the same value.
            this.TreeCO2Consumption = category.TreeCO2Consumption;
        }

        public double TreeCO2Consumption { get; }

        public override void Aggreagate(AreaCalculations result)
        {
            result.SectorTreesCount++;
            result.SectorTreesCO2Consumption += TreeCO2Consumption;
        }
        
        /// <summary>
        /// Trees draw no viewport flag; only their info panel shows their data.
        /// </summary>
        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
            
        }

        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            _treeInfoSection.UpdateObjectInfo(this);

            holder.Add(_treeInfoSection);
        }

        public override void UpdateInfoSection()
        {
            _treeInfoSection.UpdateObjectInfo(this);
        }
    }
}
