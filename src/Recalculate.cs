/*
 * Rhino command chameleonrecalculate that logs a line and asks DocumentHandler.Instance to
 * recalculate everything in the given document.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Chameleon
{
    /// <summary>
    /// The fixed Guid keeps the command's identity stable across sessions.
    /// </summary>
    [System.Runtime.InteropServices.Guid("9245fe4a-d402-451c-b9ed-9c1a04247501")]
    [CommandStyle(Style.ScriptRunner)]
    public class Recalculate : Command
    {
        public override string EnglishName => "chameleonrecalculate";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            RhinoApp.WriteLine("Chameleon recalculated command");

            DocumentHandler.Instance.RecalculateAll(doc);

            return Result.Success;
        }
    }
}
