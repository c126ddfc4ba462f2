/*
 * Hidden, script-runnable command that redraws every view of the given document and always returns
 * success, so scripts can force a viewport refresh.
 */
using Chameleon.Extensions;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

// ReSharper disable InconsistentNaming

namespace Chameleon.Dalnotra;

[System.Runtime.InteropServices.Guid("9245fe4a-d402-451c-b9ed-9c1a04247482")]
[CommandStyle(Style.Hidden | Style.ScriptRunner)]
public class Redraw : Command
{
    public override string EnglishName => "chameleonredraw";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        doc.Views.Redraw();
        return Result.Success;
    }
}
