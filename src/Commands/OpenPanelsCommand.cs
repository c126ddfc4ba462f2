/*
 * Defines two hidden, script-runnable commands that open plugin panels by the GUIDs of their panel
 * types; the buttons in ChameleonPanelsSection run them by these English names.
 */
using Chameleon.UI.Panels;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Chameleon.Commands
{
  [System.Runtime.InteropServices.Guid("9245fe4a-d402-451c-b9ed-9c1a04216512")]
  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class OpenObjectCalculationsPanel : Command
  {
    public override string EnglishName => "chameleonpencalculationspanels";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The panel is looked up by the GUID attribute of its class, so this opens whatever panel is
      // registered for ObjectCalculationsPanel.
      var panel_id = typeof(ObjectCalculationsPanel).GUID;
      Panels.OpenPanel(panel_id);

      return Result.Success;
    }
  }

  [System.Runtime.InteropServices.Guid("9936fe4a-d402-451c-b9ed-9c1a04216512")]
  [CommandStyle(Style.Hidden | Style.ScriptRunner)]
  public class OpenAnalyticsPanels: Command
  {
    public override string EnglishName => "chameleonpenanalyticspanels";

    /// <summary>
    /// Opens the analysis panels: metrics and area distribution.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Opens two panels in sequence.
      Panels.OpenPanel(typeof(MetricsPanel).GUID);
      Panels.OpenPanel(typeof(AreaDistributionPanel).GUID);

      return Result.Success;
    }
  }
}
