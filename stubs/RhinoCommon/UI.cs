// Stands in for the Rhino host's Eto-based UI: dockable panels per document, the main window, localized captions, colour
// conversion and the collapsible-section controls.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;

namespace Rhino.UI
{
  public class LocalizeStringPair
  {
    public LocalizeStringPair(string english, string local) { English = english; Local = local; }
    public string English { get; }
    public string Local { get; }
  }

  public static class EtoExtensions
  {
    public static Color ToEto(this System.Drawing.Color color) => Color.FromArgb(color.ToArgb());
  }

  public static class RhinoEtoApp
  {
    static Window s_mainWindow;
    public static Window MainWindow => s_mainWindow ?? (s_mainWindow = new Form { Title = "Rhino" });
  }

  // Registered panel types are created per document on OpenPanel (constructor taking the document's serial number) and
  // attached, which raises their Load; closing the document detaches them (UnLoad).
  public static class Panels
  {
    static readonly List<Type> s_types = new List<Type>();
    static readonly List<(RhinoDoc Doc, Control Panel)> s_open = new List<(RhinoDoc, Control)>();

    public static void RegisterPanel(PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
    {
      if (!s_types.Contains(panelType)) s_types.Add(panelType);
    }

    public static void OpenPanel(Guid panelId)
    {
      var type = s_types.FirstOrDefault(t => t.GUID == panelId);
      var doc = RhinoDoc.ActiveDoc;
      if (type == null || doc == null || s_open.Any(p => p.Doc == doc && p.Panel.GetType() == type)) return;
      var panel = (Control)Activator.CreateInstance(type, doc.RuntimeSerialNumber);
      s_open.Add((doc, panel));
      panel.AttachNative();
    }

    public static T[] GetPanels<T>(RhinoDoc doc) where T : class => s_open.Where(p => p.Doc == doc).Select(p => p.Panel).OfType<T>().ToArray();

    internal static void CloseAll(RhinoDoc doc)
    {
      foreach (var p in s_open.Where(p => p.Doc == doc).ToList())
      {
        s_open.Remove(p);
        p.Panel.DetachNative();
      }
    }
  }
}

namespace Rhino.UI.Controls
{
  public interface ICollapsibleSection
  {
    LocalizeStringPair Caption { get; }
    int SectionHeight { get; }
  }

  public abstract class EtoCollapsibleSection : Panel, ICollapsibleSection
  {
    public abstract LocalizeStringPair Caption { get; }
    public abstract int SectionHeight { get; }
    public virtual bool InitiallyExpanded => true;
  }

  // Sections stacked in a scrollable column, each under its caption and a divider; collapsed ones start hidden.
  public class EtoCollapsibleSectionHolder : Panel
  {
    readonly StackLayout _sections = new StackLayout { HorizontalContentAlignment = HorizontalAlignment.Stretch };

    public EtoCollapsibleSectionHolder() { Content = new Scrollable { Content = _sections }; }

    public void Add(ICollapsibleSection section)
    {
      var control = (Control)section;
      control.Visible = (section as EtoCollapsibleSection)?.InitiallyExpanded ?? true;
      _sections.Items.Add(new StackLayout
      {
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        Items = { new Label { Text = section.Caption?.Local }, new Divider(), control }
      });
    }
  }

  // A horizontal line in Color across the middle of the control.
  public class Divider : Drawable
  {
    public Color Color { get; set; } = Colors.DarkGray;

    protected override void OnPaint(PaintEventArgs e)
    {
      e.Graphics.FillRectangle(Color, 0, Height / 2f, Width, 1);
      base.OnPaint(e);
    }
  }
}
