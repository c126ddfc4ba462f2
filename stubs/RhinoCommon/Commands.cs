// Stands in for the Rhino host's commands: the Command base that RhinoApp.RunScript runs, results, styles and custom undo arguments.
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
  public enum Result { Success = 0, Cancel = 1, Nothing = 2 }
  public enum RunMode { Interactive = 0, Scripted = 1 }

  [Flags]
  public enum Style { Hidden = 1, ScriptRunner = 16 }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { Styles = styles; }
    public Style Styles { get; }
  }

  public class CustomUndoEventArgs : EventArgs
  {
    internal CustomUndoEventArgs(RhinoDoc doc, object tag, bool createdByRedo) { Document = doc; Tag = tag; CreatedByRedo = createdByRedo; }
    public RhinoDoc Document { get; }
    public object Tag { get; }
    public bool CreatedByRedo { get; }
  }

  // One instance per loaded command class (PlugIn.LoadPlugIn creates them).
  public abstract class Command
  {
    internal static readonly List<Command> Registered = new List<Command>();
    public abstract string EnglishName { get; }
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);
  }
}
