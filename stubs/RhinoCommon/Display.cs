// Stands in for the Rhino host's display: conduits drawn on redraw into a pipeline that records the draw calls (nothing is
// rendered), display materials, and the application colour settings.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public class DisplayMaterial
  {
    public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
    public DisplayMaterial(Color diffuse, double transparency) : this(diffuse) { Transparency = transparency; }
    public Color Diffuse { get; set; }
    public double Transparency { get; set; }
  }

  public class RhinoViewport
  {
    /// <summary>
    /// The camera location is fixed here, whereas in Rhino it follows the view being drawn.
    /// </summary>
    public Point3d CameraLocation { get; } = new Point3d(-100, -100, 100);
    public Vector3d CameraUp { get; set; } = Vector3d.ZAxis;
  }

  // Calls holds each draw call made during one redraw: its name and arguments.
  public class DisplayPipeline
  {
    internal DisplayPipeline() { }
    public RhinoViewport Viewport { get; } = new RhinoViewport();
    public List<(string Name, object[] Args)> Calls { get; } = new List<(string, object[])>();
    void Record(string name, params object[] args) { lock (Calls) Calls.Add((name, args)); }

    public void Draw3dText(string text, Color color, Plane textPlane, double height, string fontface, bool bold, bool italic,
      TextHorizontalAlignment horizontalAlignment, TextVerticalAlignment verticalAlignment) =>
      Record(nameof(Draw3dText), text, color, textPlane, height, fontface, bold, italic, horizontalAlignment, verticalAlignment);
    public void DrawBrepShaded(Brep brep, DisplayMaterial material) => Record(nameof(DrawBrepShaded), brep, material);
    public void DrawBrepWires(Brep brep, Color color, int wireDensity) => Record(nameof(DrawBrepWires), brep, color, wireDensity);
    public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Record(nameof(DrawMeshShaded), mesh, material);
    public void DrawPolygon(IEnumerable<Point3d> polygon, Color color, bool filled) => Record(nameof(DrawPolygon), polygon.ToArray(), color, filled);
    public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) => Record(nameof(DrawPolyline), polyline.ToArray(), color, thickness);
  }

  public class DrawEventArgs : System.EventArgs
  {
    internal DrawEventArgs(DisplayPipeline display, RhinoDoc doc) { Display = display; RhinoDoc = doc; }
    public DisplayPipeline Display { get; }
    public RhinoDoc RhinoDoc { get; }
  }

  // Enabled conduits are drawn on every redraw: all PreDrawObjects hooks, then all PostDrawObjects hooks.
  public abstract class DisplayConduit
  {
    static readonly List<DisplayConduit> s_enabled = new List<DisplayConduit>();

    public bool Enabled
    {
      get { lock (s_enabled) return s_enabled.Contains(this); }
      set { lock (s_enabled) { s_enabled.Remove(this); if (value) s_enabled.Add(this); } }
    }

    protected virtual void PreDrawObjects(DrawEventArgs e) { }
    protected virtual void PostDrawObjects(DrawEventArgs e) { }

    internal static void DrawAll(DrawEventArgs e)
    {
      DisplayConduit[] conduits;
      lock (s_enabled) conduits = s_enabled.ToArray();
      foreach (var c in conduits) c.PreDrawObjects(e);
      foreach (var c in conduits) c.PostDrawObjects(e);
    }
  }
}

namespace Rhino.ApplicationSettings
{
  public enum PaintColor { PanelBackground }

  /// <summary>
  /// GetPaintColor ignores its argument and the current theme and gives the same grey every time,
  /// whereas Rhino returns the colour set for the requested item.
  /// </summary>
  public static class AppearanceSettings
  {
    // The light theme's panel background.
    public static Color GetPaintColor(PaintColor whichColor) => Color.FromArgb(240, 240, 240);
  }
}
