/*
 * Represents an object that could not be evaluated and carries the reason as ErrorMessage. It
 * reports IsInvalid, adds nothing to sector totals and draws no viewport flag, but it still shows
 * its own info panel.
 */
using System.Drawing;
using Chameleon.DataObjects;
using Chameleon.ChameleonCategories;
using Chameleon.UI.Builders.ObjectSections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI.Controls;

namespace Chameleon.ChameleonObjects
{
    public class InvalidObject : ChameleonObject
    {
        #region Section controls

        /// <summary>
        /// Shared by all invalid objects and refilled before each display.
        /// </summary>
        private static InvalidObjectInfo _objInfoSection = new InvalidObjectInfo();
        #endregion

        #region Properties
        public string ErrorMessage { get; private set; }

        public override bool IsInvalid => true;
        #endregion

        #region Constructors
        public InvalidObject(ChameleonCategory category, ObjectCalculationResult calculations, string reason) : base(calculations, category)
        {
            ErrorMessage = reason;
        }
        #endregion

        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            _objInfoSection.UpdateObjectInfo(this);

            holder.Add(_objInfoSection);
        }

        public override void UpdateInfoSection()
        {
            _objInfoSection.UpdateObjectInfo(this);
        }

        /// <summary>
        /// Left empty, so invalid objects contribute nothing to sector totals.
        /// </summary>
        public override void Aggreagate(AreaCalculations result)
        {
        }
       
        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
        }
    }
}
