/*
 * Holds whether the view is locked, raises ViewLockedChanged on every assignment even if the value
 * is unchanged, and resets the flag to unlocked when Rhino begins opening a document.
 */
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;

namespace Chameleon.Settings
{
  public delegate void IsViewLockedChanged();

  public class ViewPanelsSettingHandler
  {
    private bool _isViewLocked;


    public event IsViewLockedChanged ViewLockedChanged;
    public ViewPanelsSettingHandler() {
      RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
    }

    private void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e) {

      // Writes the field directly, so opening a document does not fire ViewLockedChanged.
      _isViewLocked = false;
    }

    public bool IsViewLocked
    {
      get => _isViewLocked;
      set
      {
        _isViewLocked = value;

        ViewLockedChanged?.Invoke();
      }
    }
  }
}
