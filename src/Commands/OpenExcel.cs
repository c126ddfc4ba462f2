/*
 * Hidden, script-runnable command that opens the workbook for the given document through the
 * plug-in's exporter, then passes the document to DocumentHandler's change handling, and always
 * reports success.
 */
using System;
using System.IO;
using Chameleon.Extensions;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Chameleon.Commands;

[System.Runtime.InteropServices.Guid("9245fe4a-d402-451c-b9ed-9c1a04217212")]
[CommandStyle(Style.Hidden | Style.ScriptRunner)]
public class OpenExcel : Command
{
    public override string EnglishName => "chameleonpenexcel";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        ChameleonPlugIn.Instance.Exporter.OpenWorkbook(doc);
        DocumentHandler.Instance.OnChange(doc);

        return Result.Success;
    }
}
