// Stands in for the Rhino host application: console, idle, the command line (RunScript, RhinoGet prompts) and persistent settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Rhino.Commands;
using Rhino.Input.Custom;

namespace Rhino
{
  public static class RhinoApp
  {
    // Host entry points: where prompts are answered from once a script's own tokens run out (null: prompts are cancelled),
    // and the idle pass the host runs between commands.
    public static TextReader CommandLineInput { get; set; }
    public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

    public static event EventHandler Idle;
    public static void WriteLine(string message) => Console.WriteLine(message);
    public static void WriteLine(string format, object arg0) => Console.WriteLine(format, arg0);

    // Rhino's UI thread: the synchronization context of the thread that loaded the plug-ins. A call from another thread is
    // posted to it; with no such context (or on it) the call runs at once.
    internal static SynchronizationContext UiThread;

    public static void InvokeOnUiThread(Delegate method, params object[] args)
    {
      if (UiThread == null || SynchronizationContext.Current == UiThread) method.DynamicInvoke(args);
      else UiThread.Post(_ => method.DynamicInvoke(args), null);
    }

    // One command per script: its name (leading "_" and "-" stripped, "-" meaning scripted) matched to a loaded command's
    // EnglishName; the following tokens, double quotes grouping, answer its prompts in order. Runs inside an undo record.
    public static bool RunScript(string script, bool echo)
    {
      var tokens = Regex.Matches(script ?? "", "\"([^\"]*)\"|(\\S+)").Cast<Match>()
        .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
      if (tokens.Count == 0) return false;
      string name = tokens[0].TrimStart('_', '-');
      var command = Command.Registered.FirstOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
      var doc = RhinoDoc.ActiveDoc;
      if (command == null || doc == null)
      {
        WriteLine("Unknown command: " + name);
        return false;
      }
      var mode = tokens[0].TrimStart('_').StartsWith("-") ? RunMode.Scripted : RunMode.Interactive;
      uint record = doc.BeginUndoRecord(command.EnglishName);
      try
      {
        using (CommandLine.Answer(tokens.Skip(1)))
          return command.Run(doc, mode) == Result.Success;
      }
      catch (Exception e)
      {
        WriteLine(command.EnglishName + " failed: " + e);
        return false;
      }
      finally
      {
        if (record != 0) doc.EndUndoRecord(record);
      }
    }
  }

  // Typed values per key, kept in a file per plug-in (<application data>/RhinoCommonStandIn/<assembly name>.settings), one
  // "key=value" line each, written on every change.
  public class PersistentSettings
  {
    static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    readonly string _file;
    readonly Dictionary<string, string> _values = new Dictionary<string, string>();

    internal PersistentSettings(string name)
    {
      _file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RhinoCommonStandIn", name + ".settings");
      if (!File.Exists(_file)) return;
      foreach (var line in File.ReadAllLines(_file).Where(l => l.Contains('=')))
        _values[Uri.UnescapeDataString(line.Substring(0, line.IndexOf('=')))] = Uri.UnescapeDataString(line.Substring(line.IndexOf('=') + 1));
    }

    public bool TryGetBool(string key, out bool value) { value = false; return _values.TryGetValue(key, out var s) && bool.TryParse(s, out value); }
    public bool TryGetDouble(string key, out double value) { value = 0; return _values.TryGetValue(key, out var s) && double.TryParse(s, NumberStyles.Float, CI, out value); }
    public bool TryGetInteger(string key, out int value) { value = 0; return _values.TryGetValue(key, out var s) && int.TryParse(s, NumberStyles.Integer, CI, out value); }
    public bool TryGetString(string key, out string value) => _values.TryGetValue(key, out value);
    public void SetBool(string key, bool value) => Set(key, value.ToString());
    public void SetDouble(string key, double value) => Set(key, value.ToString("R", CI));
    public void SetInteger(string key, int value) => Set(key, value.ToString(CI));
    public void SetString(string key, string value) => Set(key, value ?? "");

    void Set(string key, string value)
    {
      _values[key] = value;
      Directory.CreateDirectory(Path.GetDirectoryName(_file));
      File.WriteAllLines(_file, _values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
    }
  }
}

namespace Rhino.Input.Custom
{
  // The answers of the running script, then lines of RhinoApp.CommandLineInput.
  internal sealed class CommandLine : IDisposable
  {
    [ThreadStatic] static CommandLine s_current;
    readonly Queue<string> _answers;
    readonly CommandLine _outer;

    CommandLine(IEnumerable<string> answers) { _answers = new Queue<string>(answers); _outer = s_current; s_current = this; }
    internal static CommandLine Answer(IEnumerable<string> answers) => new CommandLine(answers);
    public void Dispose() => s_current = _outer;

    internal static string Next(string prompt)
    {
      if (s_current?._answers.Count > 0) return s_current._answers.Dequeue();
      if (RhinoApp.CommandLineInput == null) return null;
      Console.Write(prompt + ": ");
      return RhinoApp.CommandLineInput.ReadLine()?.Trim();
    }
  }
}

namespace Rhino.Input
{
  public static class RhinoGet
  {
    public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
    {
      string answer = CommandLine.Next(prompt);
      if (answer == null) return Result.Cancel;
      if (answer.Length == 0) return acceptNothing ? Result.Nothing : Result.Cancel;
      outputString = answer;
      return Result.Success;
    }

    // An answer selects the option it starts (case-insensitive, "_" allowed); an empty answer keeps the value.
    public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
    {
      string answer = CommandLine.Next($"{prompt} ({offPrompt}/{onPrompt})")?.TrimStart('_');
      if (answer == null) return Result.Cancel;
      if (answer.Length == 0) return acceptNothing ? Result.Nothing : Result.Success;
      if (onPrompt.StartsWith(answer, StringComparison.OrdinalIgnoreCase)) boolValue = true;
      else if (offPrompt.StartsWith(answer, StringComparison.OrdinalIgnoreCase)) boolValue = false;
      else return Result.Cancel;
      return Result.Success;
    }
  }
}
