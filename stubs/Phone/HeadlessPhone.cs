// Stand-in for the phone's user: prints the headless phone's screen and carries out the user's commands on it.
// Used by the start program (Program.cs) and, in process, by the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Android.App;
using Android.Headless;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using MvvmCross.Plugins.PictureChooser;
using Plugin.Connectivity;
using Xamarin.Controls;

namespace Phone
{
    public sealed class HeadlessPhone : IDisposable
    {
        public static TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private readonly string _storage;
        private readonly string _url;

        public HeadlessPhone(string storageFolder, string techApiUrl)
        {
            _storage = storageFolder;
            _url = techApiUrl;
        }

        /// <summary>True once the app closed itself.</summary>
        public bool Closed => Device.Killed;

        /// <summary>Starts the app through its launcher activity and returns the first screen.</summary>
        public string Boot()
        {
            Environment.SetEnvironmentVariable("TECHAPI_URL", _url);
            SetNetwork(true);
            ((OneSignalImplementation)OneSignal.Current).PushId = "push-" + Device.AndroidId;
            AutoMapper.Mapper.Reset(); // a new app process: the app initializes the mapper again
            Device.Boot(typeof(ZalbeRia.TechMobile.AndroidPhone.Setup).Assembly,
                System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"), _storage);
            Device.RunUntilIdle(Timeout);
            return Screen();
        }

        public void Dispose() => Device.Shutdown();

        /// <summary>Carries out one command, waits until the phone is idle and returns the screen (an error line first if the
        /// command could not be carried out).</summary>
        public string Run(string command)
        {
            string error = null;
            try
            {
                error = Do(command.Trim());
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            Device.RunUntilIdle(Timeout);
            var screen = Screen();
            return error == null ? screen : "? " + error + "\n" + screen;
        }

        private string Do(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Rest(int from) => string.Join(" ", words.Skip(from));
            switch (words[0])
            {
                case "type":
                    return Act<TextView>(words[1], v => v.Text = Rest(2));
                case "click":
                    return Act<View>(Rest(1), v => v.PerformClick());
                case "item":
                case "longitem":
                    return Item(words[1], words.Skip(2).Select(int.Parse).ToArray(), words[0] == "longitem");
                case "check":
                    return Act<CompoundButton>(words[1], v => v.Checked = words[2] == "on");
                case "select":
                    return Act<Spinner>(words[1], v => v.SetSelection(int.Parse(words[2]) - 1));
                case "tab":
                    return Act<TabHost>("android:tabhost", v => v.CurrentTab = int.Parse(words[1]) - 1);
                case "menu":
                    var top = Device.Top;
                    var menu = top?.OptionsMenu;
                    var item = menu == null ? null : Enumerable.Range(0, menu.Size()).Select(menu.GetItem)
                        .FirstOrDefault(i => string.Equals(i.TitleFormatted?.ToString(), Rest(1), StringComparison.OrdinalIgnoreCase));
                    if (item == null) return "no menu item " + Rest(1);
                    Device.Post(() => top.OnOptionsItemSelected(item));
                    return null;
                case "dialog":
                    var dialog = Device.Dialog;
                    if (dialog == null) return "no dialog";
                    var views = Device.OnUi(() => Device.Walk(dialog.Window.DecorView).Select(x => x.View).ToList());
                    if (words[1] == "type")
                    {
                        var input = views.OfType<EditText>().ElementAtOrDefault(int.Parse(words[2]) - 1);
                        if (input == null) return "no input " + words[2];
                        Device.Post(() => input.Text = Rest(3));
                        return null;
                    }
                    var button = views.OfType<Button>().FirstOrDefault(b => string.Equals(b.Text, Rest(1), StringComparison.OrdinalIgnoreCase));
                    if (button == null) return "no button " + Rest(1);
                    Device.Post(() => button.PerformClick());
                    return null;
                case "sign":
                    return Act<SignaturePadView>(words[1], v => v.AddStroke(10, 10, 60, 40, 120, 20));
                case "picture":
                    MvxPictureChooserTask.NextPicturePath = Rest(1);
                    return null;
                case "push":
                    var data = new Dictionary<string, object> { ["messagetype"] = words[1], ["messageid"] = Rest(2) };
                    ((OneSignalImplementation)OneSignal.Current).Deliver(new OSNotification { payload = new OSNotificationPayload { additionalData = data } });
                    return null;
                case "net":
                    SetNetwork(words[1] == "on");
                    return null;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
                    return null;
                case "back":
                    Device.Back();
                    return null;
                case "screen":
                    return null;
                default:
                    return "unknown command " + words[0];
            }
        }

        /// <summary>The network to the server: off sends every request to a closed port; connectivity follows.</summary>
        private static void SetNetwork(bool on)
        {
            HttpClient.DefaultProxy = on ? new WebProxy() : new WebProxy("http://127.0.0.1:9");
            ((Plugin.Connectivity.ConnectivityImplementation)CrossConnectivity.Current).SetConnected(on);
        }

        private string Act<T>(string name, Action<T> action) where T : View
        {
            var view = Find(name);
            if (view == null) return "no view " + name;
            if (!(view is T target)) return name + " is a " + view.GetType().Name;
            if (!Device.OnUi(() => view.Enabled)) return name + " is disabled";
            Device.Post(() => action(target));
            return null;
        }

        private string Item(string name, int[] position, bool longClick)
        {
            if (!(Find(name) is AdapterView list)) return "no list " + name;
            return Device.OnUi(() =>
            {
                for (int i = 0; i < list.ChildCount; i++)
                    if (RowNumber(list, i) == string.Join(".", position))
                    {
                        var row = list.GetChildAt(i);
                        Device.Post(() => { if (longClick) list.PerformItemLongClick(row, i, i); else list.PerformItemClick(row, i, i); });
                        return null;
                    }
                return "no row " + string.Join(" ", position);
            });
        }

        private static string RowNumber(AdapterView list, int index)
        {
            if (!(list is ExpandableListView expandable)) return (index + 1).ToString();
            var (group, child) = expandable.GetRowPosition(index);
            return child < 0 ? (group + 1).ToString() : (group + 1) + "." + (child + 1);
        }

        /// <summary>A shown view by id name ("id" or "id#K", the K-th on the screen) or, failing that, by its text.</summary>
        private View Find(string name)
        {
            var parts = name.Split('#');
            var k = parts.Length > 1 && int.TryParse(parts[1], out var n) ? n : 1;
            return Device.OnUi(() =>
            {
                var views = Shown().Select(x => x.View).ToList();
                return views.Where(v => IdName(v) == parts[0]).ElementAtOrDefault(k - 1)
                    ?? views.Where(v => string.Equals(Text(v), parts[0], StringComparison.OrdinalIgnoreCase)).ElementAtOrDefault(k - 1);
            });
        }

        /// <summary>The shown views of the top activity, then of the open dialog, in screen order, with their row labels.</summary>
        private static List<(View View, int Indent, string Row)> Shown()
        {
            var result = new List<(View, int, string)>();
            void Visit(View view, int indent, string row)
            {
                if (view == null || view.Visibility != ViewStates.Visible) return;
                result.Add((view, indent, row));
                if (view is Spinner) return;
                if (view is AdapterView list)
                {
                    for (int i = 0; i < list.ChildCount; i++) Visit(list.GetChildAt(i), indent + 2, RowNumber(list, i));
                    return;
                }
                if (view is ViewGroup group)
                    for (int i = 0; i < group.ChildCount; i++) Visit(group.GetChildAt(i), indent, null);
            }
            Visit(Device.Top?.Window?.DecorView, 0, null);
            if (Device.Dialog is Dialog dialog) Visit(dialog.Window.DecorView, 2, null);
            return result;
        }

        private static string IdName(View view) => view.Id > 0 ? Device.ResourceName("Id", view.Id) : null;

        private static string Text(View view)
        {
            switch (view)
            {
                case Spinner spinner:
                    return string.Join(" ", Device.Walk(spinner).Select(x => x.View).OfType<TextView>().Select(t => t.Text));
                case TextView text:
                    return (text.InputType & InputTypes.TextVariationPassword) != 0 ? new string('*', text.Text?.Length ?? 0) : text.Text;
                case WebView web:
                    return System.Text.RegularExpressions.Regex.Replace(web.Data ?? "", "<[^>]*>", " ").Trim();
                default:
                    return null;
            }
        }

        /// <summary>The screen: the top activity and its title, each shown view with an id or a text (list rows numbered under
        /// their list), the open dialog, the options menu, then what happened since the last screen.</summary>
        public string Screen()
        {
            if (Device.Killed) return "(the app closed)";
            return Device.OnUi(() =>
            {
                var sb = new StringBuilder();
                var top = Device.Top;
                if (top == null) return "(no activity)";
                var tabs = (top as TabActivity)?.TabHost;
                sb.Append("== ").Append(top.GetType().Name).Append(tabs != null ? " [tab " + (tabs.CurrentTab + 1) + "]" : "")
                  .Append(" \"").Append(Device.Title(top)).AppendLine("\"");
                var shown = Shown();
                var counts = shown.Select(x => IdName(x.View)).Where(x => x != null).GroupBy(x => x).ToDictionary(g => g.Key, g => g.Count());
                var seen = new Dictionary<string, int>();
                var inDialog = false;
                foreach (var (view, indent, row) in shown)
                {
                    if (!inDialog && Device.Dialog is Dialog dialog && view == dialog.Window.DecorView)
                    {
                        inDialog = true;
                        sb.AppendLine("-- dialog \"" + dialog.Title + "\"");
                    }
                    if (row != null) sb.Append(' ', indent).Append(row).AppendLine(":");
                    var id = IdName(view);
                    var text = Text(view);
                    if (id == null && string.IsNullOrEmpty(text) && !(view is EditText)) continue;
                    if (id != null && counts[id] > 1)
                    {
                        seen[id] = seen.TryGetValue(id, out var k) ? k + 1 : 1;
                        id += "#" + seen[id];
                    }
                    sb.Append(' ', indent + (row != null || indent > 0 ? 2 : 0));
                    if (id != null) sb.Append('[').Append(id).Append("] ");
                    sb.Append(view.GetType().Name);
                    if (text != null) sb.Append(" \"").Append(text).Append('"');
                    if (view is TextView hinted && string.IsNullOrEmpty(hinted.Text) && !string.IsNullOrEmpty(hinted.Hint))
                        sb.Append(" (hint \"").Append(hinted.Hint).Append("\")");
                    if (view is ImageView image && image.ImageResourceId != 0)
                        sb.Append(" @").Append(Device.ResourceName("Drawable", image.ImageResourceId));
                    if (view is ImageView picture && picture.ImageBitmap != null) sb.Append(" (picture)");
                    if (view is CompoundButton check && check.Checked) sb.Append(" (checked)");
                    if (!view.Enabled) sb.Append(" (disabled)");
                    sb.AppendLine();
                }
                var menu = top.OptionsMenu;
                if (menu != null && menu.Size() > 0)
                    sb.AppendLine("-- menu: " + string.Join(" | ", Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i).TitleFormatted?.ToString())));
                foreach (var e in Device.DrainEvents())
                    sb.Append("! ").AppendLine(e.ToString());
                return sb.ToString().TrimEnd();
            });
        }
    }
}
