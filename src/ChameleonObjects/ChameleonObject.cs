/*
 * Common base for every analysed object. It keeps the calculation result and the category it was
 * built from, and exposes the sector id, the area and the flag location from that data. It
 * declares the four operations each object type supplies: adding to sector totals, drawing a
 * viewport flag, building property panels and refreshing them.
 */
using System;
using System.Drawing;
using Rhino.Display;
using Rhino.UI.Controls;
using Rhino.Geometry;
using Chameleon.DataObjects;
using Rhino.DocObjects;

namespace Chameleon.ChameleonObjects
{
    public abstract class ChameleonObject
    {
        #region Fields

        /// <summary>
        /// Holds the measured data shared by all subclasses; Area, SectorId and the flag location
        /// read straight from it.
        /// </summary>
        protected ObjectCalculationResult _data;

        #endregion

        public ChameleonObject(ObjectCalculationResult data, ChameleonCategories.ChameleonCategory category)
        {
            _data = data;
            Category = category;
        }

        public ChameleonCategories.ChameleonCategory Category;

        #region Model data
        public Guid SectorId => _data.SectorId;
        public double Area => _data.Area;

        public Point3d ObjectInfoConduitLocation => _data.ObjectInfoConduitLocation;
        /// <summary>
        /// Calls Transform on the flag anchor point stored in the calculation data.
        /// </summary>
        public void Transform(Transform transform) => _data.ObjectInfoConduitLocation.Transform(transform);

        #endregion

        #region Abstract methods

        public abstract void Aggreagate(AreaCalculations result);
        public abstract void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize);
        public abstract void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn);
        public abstract void UpdateInfoSection();

        #endregion

        /// <summary>
        /// Among the types shown, only InvalidObject overrides this to return true.
        /// </summary>
        public virtual bool IsInvalid => false;
    }
}
