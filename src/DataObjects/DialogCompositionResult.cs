/*
 * Returns the button result of a dialog together with the building composition it produced.
 */
using Eto.Forms;
using Chameleon.DataObjects.BuildingCompositions;

namespace Chameleon.DataObjects
{
    public class DialogCompositionResult
    {
        public DialogResult DialogResult { get; set; }

        public BuildingComposition Composition { get; set; }
    }
}
