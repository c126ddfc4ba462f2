using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Eto.Forms;
using Eto.Headless;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.PlugIns;

// The plug-in's start: does Rhino's part and no more. Loads the plug-in on the headless Eto platform, opens the document
// named on the command line (a new one if none or missing), then runs lines from standard input as Rhino's command line:
//   <command> [answers]              a typed command (its prompts read further lines), Idle raised after it
//   panel <Name> [input]             opens a registered panel; with input, gives it to the panel
//   action:<...> | click <button> | set <label>=<value> | close     input: to the front dialog, or after "panel <Name>"
//   add box <layer> x y w d h | add area <layer> x y w d            draws an extrusion or a closed rectangle on a layer
//   select <layer>|none | undo | redo | save [path] | quit
// After every line each open panel and dialog (<class>.html) and the viewport's last redraw (viewport.txt) are written to
// the pages folder (second argument, default "pages").
static class Program
{
    static readonly UiThread Ui = new UiThread();
    static readonly Stack<Dialog> Dialogs = new Stack<Dialog>();
    static Type[] s_panelTypes;
    static string s_path, s_pages;
    static bool s_quit;
    static RhinoDoc Doc => RhinoDoc.ActiveDoc;

    static int Main(string[] args)
    {
        SynchronizationContext.SetSynchronizationContext(Ui);
        new Eto.Forms.Application(new HeadlessPlatform());
        HeadlessPlatform.OnShowModal = ShowModal;
        // A panel's state update (also those the plug-in pushes later, on selection) rewrites its page.
        HeadlessPlatform.OnExecuteScript = (view, script) => { if (view.Parents.LastOrDefault() is Container page) WritePage(page); return null; };
        HeadlessPlatform.OnMessageBox = (text, caption, buttons, type) => { Console.WriteLine($"[{type}] {text}"); return DialogResult.Ok; };
        var plugIn = PlugIn.LoadPlugIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Chameleon.dll"));
        if (plugIn == null) return 1;
        // The panel classes Rhino creates per document (Rhino.UI.Panels.RegisterPanel got them at load).
        s_panelTypes = plugIn.GetType().Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Control)) && t.GetConstructor(new[] { typeof(uint) }) != null).ToArray();
        s_path = args.Length > 0 ? Path.GetFullPath(args[0]) : null;
        s_pages = Directory.CreateDirectory(args.Length > 1 ? args[1] : "pages").FullName;
        foreach (var page in Directory.GetFiles(s_pages, "*.html")) File.Delete(page);
        if (s_path != null && File.Exists(s_path)) RhinoDoc.Open(s_path); else RhinoDoc.Create();
        RhinoApp.CommandLineInput = Console.In;
        Idle();
        ReadLines(() => false);
        Save(null);
        return 0;
    }

    static void ReadLines(Func<bool> done)
    {
        while (!s_quit && !done())
        {
            string line = Console.ReadLine()?.Trim();
            if (line == null) s_quit = true;
            else if (line.Length > 0)
            {
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                try { Run(line); } catch (Exception e) { Console.WriteLine("! " + e.Message); }
                Idle();
            }
        }
    }

    // A modal dialog takes the lines until it closes (an end of input or quit closes it as cancelled).
    static void ShowModal(Dialog dialog)
    {
        bool closed = false;
        dialog.Closed += (s, e) => closed = true;
        Dialogs.Push(dialog);
        string page = Path.Combine(s_pages, dialog.GetType().Name + ".html");
        Console.WriteLine($"({dialog.Title}: {page})");
        WritePages();
        ReadLines(() => closed);
        if (!closed) dialog.Close();
        Dialogs.Pop();
        File.Delete(page);
    }

    // Rhino goes idle after a line: Idle, then the UI work it left runs, then the panels are shown as they are now.
    static void Idle()
    {
        RhinoApp.RaiseIdle();
        Ui.Drain();
        WritePages();
    }

    static void Run(string line)
    {
        var w = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
        Container target = Dialogs.Count > 0 ? Dialogs.Peek() : null;
        if (w[0] == "panel" && target == null)
        {
            var type = s_panelTypes.First(t => t.Name == w[1]);
            Rhino.UI.Panels.OpenPanel(type.GUID);
            target = Rhino.UI.Panels.GetPanels<Container>(Doc).First(p => p.GetType() == type);
            line = line.Substring(line.IndexOf(w[1]) + w[1].Length).Trim();
            if (line.Length == 0) return;
            w.RemoveRange(0, 2);
        }
        if (line.StartsWith("action:")) HeadlessPlatform.Navigate(target.Children.OfType<WebView>().First(), line);
        else if (w[0] == "click") target.Children.OfType<Button>().First(b => b.Text == line.Substring(6).Trim()).PerformClick();
        else if (w[0] == "set") Set(target, line.Substring(4, line.IndexOf('=') - 4).Trim(), line.Substring(line.IndexOf('=') + 1).Trim());
        else if (w[0] == "close" && target is Dialog d) d.Close();
        else if (target != null) Console.WriteLine("A dialog is open: action:..., click, set or close");
        else if (w[0] == "add") Add(w);
        else if (w[0] == "select")
        {
            Doc.Objects.UnselectAll();
            if (w[1] != "none") Doc.Objects.Select(Doc.Objects.Where(o => o.Attributes.LayerIndex == FindLayer(w[1]).Index).Select(o => o.Id).ToList());
        }
        else if (line == "undo") Doc.Undo();
        else if (line == "redo") Doc.Redo();
        else if (w[0] == "save") Save(w.Count > 1 ? Path.GetFullPath(w[1]) : null);
        else if (line == "quit") s_quit = true;
        else RhinoApp.RunScript(line, true);
    }

    static void Add(List<string> w)
    {
        var layer = FindLayer(w[2]);
        var n = w.Skip(3).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        var curve = new Polyline(new[] { new Point3d(n[0], n[1], 0), new Point3d(n[0] + n[2], n[1], 0), new Point3d(n[0] + n[2], n[1] + n[3], 0),
            new Point3d(n[0], n[1] + n[3], 0), new Point3d(n[0], n[1], 0) }).ToNurbsCurve();
        // Drawn as Rhino's drawing commands draw: in an undo record of its own.
        uint record = Doc.BeginUndoRecord("add " + w[1]);
        var id = Doc.Objects.Add(w[1] == "box" ? Extrusion.Create(curve, n[4], true) : (GeometryBase)curve, new ObjectAttributes { LayerIndex = layer.Index });
        Doc.EndUndoRecord(record);
        Console.WriteLine($"Added {id} on {layer.FullPath}");
    }

    // A shown layer by its full path or the end of it ("Housing", "Parking::Parking").
    static Layer FindLayer(string path) => Doc.Layers.First(l => !l.IsDeleted && l.IsVisible && (l.FullPath == path || l.FullPath.EndsWith("::" + path)));

    // The input control that follows the label with this text.
    static void Set(Container target, string label, string value)
    {
        var controls = target.Children.ToList();
        var control = controls.Skip(controls.FindIndex(c => (c as Label)?.Text.Trim() == label) + 1)
            .First(c => c is CheckBox || c is Slider || c is DropDown || c is FilePicker);
        if (control is CheckBox box) box.Checked = bool.Parse(value);
        else if (control is Slider slider) slider.Value = int.Parse(value);
        else if (control is FilePicker picker) picker.FilePath = Path.GetFullPath(value);
        else if (control is DropDown drop) drop.SelectedIndex = drop.DataStore.Cast<object>().ToList().FindIndex(o => drop.ItemTextBinding.GetValue(o) == value);
    }

    static void Save(string path)
    {
        path = path ?? Doc.Path ?? s_path;
        if (path == null) Console.WriteLine("Not saved: a new document needs a file name (save <path>)");
        else if (Doc.SaveAs(path)) Console.WriteLine("Saved " + path);
    }

    static void WritePages()
    {
        File.WriteAllLines(Path.Combine(s_pages, "viewport.txt"), (Doc.Views.Pipeline?.Calls ?? new List<(string, object[])>()).Select(c => c.Name + " " + string.Join(" ", c.Args)));
        foreach (var c in Rhino.UI.Panels.GetPanels<Container>(Doc).Concat(Dialogs)) WritePage(c);
    }

    // A web page as loaded, with its last state update run after it; an Eto panel or dialog as a list of its visible controls.
    static void WritePage(Container c)
    {
        var view = c.Children.OfType<WebView>().FirstOrDefault();
        var update = view == null ? null : HeadlessPlatform.Scripts(view).LastOrDefault();
        lock (Dialogs)
            File.WriteAllText(Path.Combine(s_pages, c.GetType().Name + ".html"), view != null
                ? HeadlessPlatform.Html(view) + (update == null ? "" : "<script>(function () { " + update + " })();</script>")
                : "<pre>" + WebUtility.HtmlEncode(string.Join("\n", Describe(c)).Replace("\n\t", "  ")) + "</pre>");
    }

    static IEnumerable<string> Describe(Control c)
    {
        if (!c.Visible) yield break;
        // A value follows its label on the same line ("\t" marks it).
        string text = c is Button b ? $"[{b.Text}]" : c is Label l ? l.Text : c is CheckBox x ? (x.Checked == true ? "\t[x]" : "\t[ ]")
            : c is Slider s ? $"\t{s.Value}" : c is FilePicker f ? "\t" + f.FilePath
            : c is DropDown d ? "\t<" + (d.SelectedValue == null ? "" : d.ItemTextBinding.GetValue(d.SelectedValue)) + ">"
            : c is ProgressBar p ? $"\t{p.Value}%" : null;
        if (text != null) yield return text;
        foreach (var child in (c as Container)?.Controls ?? Enumerable.Empty<Control>())
            foreach (var line in Describe(child)) yield return line;
    }
}

// Rhino's UI thread: the plug-in's async handlers (those not running further up this stack) and its RhinoApp.InvokeOnUiThread
// calls finish here before the next line is read. Work that a timer hands over later (the selection panels' update, 50 ms
// after a selection) is waited for as a typing user would: the next line comes once no UI work has arrived for Settle ms.
sealed class UiThread : SynchronizationContext
{
    const int Settle = 250;
    readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
    int _running, _inside;

    public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
    public override void OperationStarted() => Interlocked.Increment(ref _running);
    public override void OperationCompleted() { Interlocked.Decrement(ref _running); _queue.Add(() => { }); }

    public void Drain()
    {
        while (_queue.TryTake(out var action, _running > _inside ? Timeout.Infinite : Settle))
        {
            _inside++;
            try { action(); } catch (Exception e) { Console.WriteLine("! " + e.Message); } finally { _inside--; }
        }
    }
}
