/*
 * Collapsible settings section with two buttons that open the plugin's panels indirectly, by
 * running the hidden panel commands as scripts rather than opening the panels directly.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;

namespace Chameleon.UI.ViewSettings
{
  public class ChameleonPanelsSection : Section
  {
    private LocalizeStringPair m_caption;
    public override LocalizeStringPair Caption
    {
      get
      {
        return m_caption;
      }
    }

    public ChameleonPanelsSection()
    {
      m_caption = new LocalizeStringPair(nameof(ChameleonPanelsSection), "Chameleon panels");
      InitializeComponents();
    }
    private void InitializeComponents()
    {
      var openProjectAnalysis = new Button() { Text = "Open Project Analysis" };
      // The leading underscore selects the English command name and the hyphen its scripted form;
      // false keeps the command from being echoed to the command line.
      openProjectAnalysis.Click += (sender, e) => RhinoApp.RunScript("_-chameleonpenanalyticspanels", false);
      var openObjectCalculations = new Button() { Text = "Open Object Calculations" };
      // Runs the OpenObjectCalculationsPanel command, which opens ObjectCalculationsPanel.
      openObjectCalculations.Click += (sender, e) => RhinoApp.RunScript("_-chameleonpencalculationspanels", false);

      var panelsLayout = new TableLayout();
      panelsLayout.Padding = m_table_padding;
      panelsLayout.Spacing = new Size(15, 10);
      panelsLayout.Rows.Add(new TableRow(openProjectAnalysis));
      panelsLayout.Rows.Add(new TableRow(openObjectCalculations));

      Content = panelsLayout;
    }
  }
}
