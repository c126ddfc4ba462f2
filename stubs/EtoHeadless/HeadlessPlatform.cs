// Stand-in for an Eto.Forms platform (the renderer): handlers keep the controls' state and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;

namespace Eto.Headless
{
    public class HeadlessPlatform : Platform
    {
        // Hooks for the host or a test, since nobody sits at a screen.
        public static Action<Dialog> OnShowModal;
        public static Func<string, string, MessageBoxButtons, MessageBoxType, DialogResult> OnMessageBox;
        public static Func<WebView, string, string> OnExecuteScript;

        public override string ID => "headless";

        public HeadlessPlatform()
        {
            foreach (var t in new[] { typeof(Application.IHandler), typeof(Panel.IHandler), typeof(TableLayout.IHandler), typeof(PixelLayout.IHandler),
                typeof(Label.IHandler), typeof(Button.IHandler), typeof(TextBox.IHandler), typeof(CheckBox.IHandler), typeof(DropDown.IHandler),
                typeof(NumericStepper.IHandler), typeof(Slider.IHandler), typeof(ProgressBar.IHandler), typeof(FilePicker.IHandler), typeof(ImageView.IHandler),
                typeof(Scrollable.IHandler), typeof(Drawable.IHandler), typeof(WebView.IHandler), typeof(Dialog.IHandler), typeof(Form.IHandler),
                typeof(MessageBox.IHandler), typeof(Bitmap.IHandler), typeof(Graphics.IHandler), typeof(Font.IHandler), typeof(FontFamily.IHandler),
                typeof(SolidBrush.IHandler) })
                Add(t, () => typeof(DispatchProxy).GetMethod("Create").MakeGenericMethod(t, typeof(Bag)).Invoke(null, null));
        }

        // Navigates as a click in the page would: DocumentLoading first, then (unless cancelled) the new address is loaded.
        public static bool Navigate(WebView view, string uri)
        {
            var e = new WebViewLoadingEventArgs(new Uri(uri), true);
            var bag = (Bag)view.Handler;
            bag.Raise("OnDocumentLoading", e);
            // As the browsers do, a cancelled navigation still ends with DocumentLoaded of the page that stays.
            if (e.Cancel) bag.Raise("OnDocumentLoaded", new WebViewLoadedEventArgs(view.Url));
            else bag.Load(null, e.Uri);
            return !e.Cancel;
        }

        public static string Html(WebView view) => (string)((Bag)view.Handler).Get("Html", typeof(string));

        public static IEnumerable<string> Scripts(WebView view) => ((Bag)view.Handler).Calls.Where(c => c.Name == "ExecuteScript").Select(c => (string)c.Args[0]);

        // One property bag serves every handler; public because the proxies generated under Mono derive from it.
        public class Bag : DispatchProxy
        {
            static readonly Dictionary<string, object> Defaults = new Dictionary<string, object> {
                ["Enabled"] = true, ["Visible"] = true, ["Size"] = new Size(-1, -1), ["Text"] = "", ["Checked"] = false, ["SelectedIndex"] = -1,
                ["MinValue"] = double.MinValue, ["MaxValue"] = double.MaxValue, ["Increment"] = 1.0, ["RecurseToChildren"] = true };
            readonly Dictionary<string, object> values = new Dictionary<string, object>();
            readonly List<Control> children = new List<Control>();
            internal readonly List<(string Name, object[] Args)> Calls = new List<(string, object[])>();

            Widget Widget => (Widget)Get("Widget", typeof(Widget));
            Size Size => (Size)Get("Size", typeof(Size));

            internal object Get(string name, Type type) =>
                values.TryGetValue(name, out var v) || Defaults.TryGetValue(name, out v) && type.IsInstanceOfType(v) ? v
                : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;

            void Set(string name, object value)
            {
                var changed = !Equals(Get(name, value?.GetType() ?? typeof(object)), value);
                values[name] = value;
                if (changed) Raise("On" + name + "Changed", EventArgs.Empty);
            }

            internal void Raise(string name, EventArgs e)
            {
                var cb = (Widget as ICallbackSource)?.Callback;
                var m = cb?.GetType().GetInterfaces().Select(i => i.GetMethod(name)).FirstOrDefault(x => x != null);
                try { m?.Invoke(cb, new object[] { Widget, e }); }
                catch (TargetInvocationException x) { ExceptionDispatchInfo.Capture(x.InnerException).Throw(); }
            }

            internal void Load(string html, Uri uri)
            {
                values["Html"] = html;
                values["Url"] = uri;
                Raise("OnDocumentLoaded", new WebViewLoadedEventArgs(uri));
            }

            protected override object Invoke(MethodInfo m, object[] a)
            {
                var name = m.Name;
                if (name.StartsWith("get_"))
                    return name == "get_Width" ? Size.Width : name == "get_Height" ? Size.Height
                        : name == "get_VisualControls" ? new[] { (Control)Get("Content", typeof(Control)) }.Where(c => c != null).Concat(children).ToArray()
                        : Get(name.Substring(4), m.ReturnType);
                if (name.StartsWith("set_"))
                {
                    if (name == "set_Width") Set("Size", new Size((int)a[0], Size.Height));
                    else if (name == "set_Height") Set("Size", new Size(Size.Width, (int)a[0]));
                    else Set(name.Substring(4), a[0]);
                    return null;
                }
                Calls.Add((name, a));
                var a0 = a.Length > 0 ? a[0] : null;
                switch (name)
                {
                    case "Add" when a0 != null: children.Add((Control)a0); break;
                    case "Remove": children.Remove((Control)a0); break;
                    case "Create" when a.Length == 3 && a0 is int: values["Size"] = new Size((int)a[0], (int)a[1]); break;
                    case "Create" when a0 is string: values["Name"] = values["LocalizedName"] = a[0]; break;
                    case "Create" when a0 is Color: return new StrongBox<Color>((Color)a[0]);
                    case "Create" when a0 is FontFamily f:
                        values["Family"] = f; values["FamilyName"] = f.Name; values["Size"] = a[1]; values["FontStyle"] = a[2]; values["FontDecoration"] = a[3]; break;
                    case "Create" when a0 is SystemFont: values["Size"] = a[1] ?? 9f; values["FontDecoration"] = a[2]; break;
                    case "GetColor": return ((StrongBox<Color>)((SolidBrush)a[0]).ControlObject).Value;
                    case "SetColor": ((StrongBox<Color>)((SolidBrush)a[0]).ControlObject).Value = (Color)a[1]; break;
                    case "CreateFromImage": var s = ((Bitmap)a[0]).Size; values["ClipBounds"] = new RectangleF(0, 0, s.Width, s.Height); break;
                    case "LoadHtml": Load((string)a[0], (Uri)a[1] ?? new Uri("about:blank")); break;
                    // Eto runs the script in the page and returns its result; this stub runs
                    // nothing and returns whatever OnExecuteScript gives, or null when no hook is
                    // set.
                    case "ExecuteScript": return OnExecuteScript?.Invoke((WebView)Widget, (string)a[0]);
                    case "ExecuteScriptAsync": return Task.FromResult(OnExecuteScript?.Invoke((WebView)Widget, (string)a[0]));
                    // Eto's AsyncInvoke queues the action on the UI thread and returns at once;
                    // this stub runs both Invoke and AsyncInvoke immediately on the calling
                    // thread.
                    case "Invoke": case "AsyncInvoke": ((Action)a[0])(); break;
                    case "ShowDialog":
                        // No box is shown: the result is OnMessageBox's answer, or Ok when no hook
                        // is set, where Eto would wait for the user's choice.
                        return OnMessageBox?.Invoke((string)Get("Text", typeof(string)), (string)Get("Caption", typeof(string)),
                            (MessageBoxButtons)Get("Buttons", typeof(MessageBoxButtons)), (MessageBoxType)Get("Type", typeof(MessageBoxType))) ?? DialogResult.Ok;
                    // Eto's ShowModal blocks until the dialog closes; here it returns as soon as
                    // OnShowModal does, and at once when no hook is set.
                    case "ShowModal": case "ShowModalAsync":
                        var d = (Dialog)Widget;
                        if (!d.Loaded) d.AttachNative();
                        OnShowModal?.Invoke(d);
                        if (d.Loaded) d.DetachNative();
                        return name == "ShowModal" ? null : Task.CompletedTask;
                    case "Close":
                        var ce = new CancelEventArgs();
                        Raise("OnClosing", ce);
                        if (!ce.Cancel) Raise("OnClosed", EventArgs.Empty);
                        break;
                }
                return m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? Activator.CreateInstance(m.ReturnType) : null;
            }
        }
    }
}
