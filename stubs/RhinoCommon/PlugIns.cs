// Stands in for the Rhino host's plug-in support: loading a plug-in assembly, its settings, document-data hooks and licence service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Commands;
using Rhino.FileIO;

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { ErrorShowDialog = 0, Success = 1 }

  public abstract class PlugIn
  {
    internal static readonly List<PlugIn> Loaded = new List<PlugIn>();
    PersistentSettings _settings;

    public PersistentSettings Settings => _settings ?? (_settings = new PersistentSettings(GetType().Assembly.GetName().Name));
    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
    protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
    protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
    protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }

    // The stand-in's licence service refuses every request; nothing makes it grant a licence.
    protected bool GetLicense() => false;

    internal bool Write(RhinoDoc doc, BinaryArchiveWriter archive)
    {
      var options = new FileWriteOptions();
      if (!ShouldCallWriteDocument(options)) return false;
      WriteDocument(doc, archive, options);
      return true;
    }

    internal void Read(RhinoDoc doc, BinaryArchiveReader archive) => ReadDocument(doc, archive, new FileReadOptions());

    // Host entry point: creates the assembly's PlugIn subclass, then one instance of each public Command subclass, then calls
    // OnLoad; the commands are registered when it succeeds. Returns null on failure. The calling thread is Rhino's UI thread.
    public static PlugIn LoadPlugIn(string assemblyPath)
    {
      RhinoApp.UiThread = RhinoApp.UiThread ?? System.Threading.SynchronizationContext.Current;
      var assembly = Assembly.LoadFrom(assemblyPath);
      var loaded = Loaded.FirstOrDefault(p => p.GetType().Assembly == assembly);
      if (loaded != null) return loaded;
      var types = assembly.GetTypes().Where(t => t.IsVisible && !t.IsAbstract).ToList();
      var plugInType = types.FirstOrDefault(t => t.IsSubclassOf(typeof(PlugIn)));
      if (plugInType == null)
      {
        RhinoApp.WriteLine("No plug-in class in " + assemblyPath);
        return null;
      }
      var plugIn = (PlugIn)Activator.CreateInstance(plugInType);
      var commands = types.Where(t => t.IsSubclassOf(typeof(Command))).Select(t => (Command)Activator.CreateInstance(t)).ToList();
      string message = null;
      if (plugIn.OnLoad(ref message) != LoadReturnCode.Success)
      {
        RhinoApp.WriteLine("Unable to load " + plugInType.Name + ": " + message);
        return null;
      }
      Loaded.Add(plugIn);
      Command.Registered.AddRange(commands);
      return plugIn;
    }
  }
}
