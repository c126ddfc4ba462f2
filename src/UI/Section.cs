using Eto.Forms;
using Rhino.UI.Controls;

namespace Chameleon.UI
{
  /// <summary>
  /// A collapsible Eto group box with customized caption text
  /// </summary>
  public abstract class Section : EtoCollapsibleSection
  {
    protected int m_table_padding = 10;
    /// <summary>
    /// Height follows the content; a section with no content reports zero.
    /// </summary>
    public override int SectionHeight
    {
      get
      {
        return Content?.Height ?? 0;
      }
    }


    protected Section()
    {
    }
  }
}
