/*
 * Returns the button result of a dialog together with the category the user chose.
 */
using Eto.Forms;

namespace Chameleon.DataObjects
{
    public class DialogCategoryResult
    {
        public DialogResult DialogResult { get; set; }
        public ChameleonCategories.ChameleonCategory ChameleonCategory { get; set; }
    }
}
