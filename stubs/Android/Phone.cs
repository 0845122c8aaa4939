// Stand-in for the Android system on the phone: the event log, the clock and main looper, activities,
// services, broadcasts and system services, and the user's touches as commands (stubs/Device reads
// them from standard input; the tests call Run).
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Microsoft.Maui.Controls;

namespace Android;

public static class Phone
{
    private static readonly List<(long At, long Order, Action Run)> Looper = [];
    private static readonly Dictionary<Type, Context> Running = new();
    private static long _order;
    private static Assembly _app = null!;
    private static HashSet<string> _permissions = [];
    private static OS.PowerManager _power = new();
    private static Media.AudioManager _audio = new();

    /// <summary>Each line that a user or the system would notice, <c>[tag] text</c>.</summary>
    public static List<string> Events { get; } = [];
    /// <summary>Told each event line as it comes.</summary>
    public static Action<string>? Echo { get; set; }
    public static long Now { get; private set; }
    public static string DataFolder { get; private set; } = "";
    public static string PackageName { get; private set; } = "";
    public static Activity? Foreground => Running.Values.OfType<Activity>().LastOrDefault();

    /// <summary>Starts the phone afresh and creates the app's [Application] class, as Android does.</summary>
    public static void Boot(Assembly app, string dataFolder)
    {
        (_app, DataFolder, Now) = (app, dataFolder, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        Looper.Clear();
        Running.Clear();
        Events.Clear();
        (_power, _audio) = (new(), new());
        Speech.Tts.TextToSpeech.InstalledLocales.Clear();
        Speech.Tts.TextToSpeech.InstalledLocales.UnionWith(["tr_TR", Java.Util.Locale.Default.ToString()]);
        var manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
        XNamespace android = "http://schemas.android.com/apk/res/android";
        PackageName = (string)manifest.Attribute("package")!;
        _permissions = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")!).ToHashSet();
        var type = app.GetTypes().Single(t => t.IsDefined(typeof(ApplicationAttribute)));
        Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
    }

    public static void Log(string tag, string text)
    {
        var line = $"[{tag}] {text}";
        Events.Add(line);
        Echo?.Invoke(line);
    }

    public static void PostAt(long at, Action action) => Looper.Add((at, _order++, action));

    /// <summary>Lets the time pass, running the callbacks, alarms and services that fall due.</summary>
    public static void Wait(long milliseconds)
    {
        var end = Now + milliseconds;
        while (Looper.Where(item => item.At <= end).OrderBy(item => item.At).ThenBy(item => item.Order).FirstOrDefault() is { Run: not null } next)
        {
            Looper.Remove(next);
            Now = Math.Max(Now, next.At);
            next.Run();
        }
        Now = end;
    }

    public static object? GetSystemService(string name) => name switch
    {
        Context.PowerService => _power,
        Context.AudioService => _audio,
        Context.AlarmService => new AlarmManager(),
        Context.NotificationService => new NotificationManager(),
        _ => null
    };

    /// <summary>Creates the intent's activity or resumes the running one; other intents open system screens.</summary>
    public static void StartActivity(Intent intent)
    {
        if (intent.Component is not { } type || !type.IsSubclassOf(typeof(Activity)))
        {
            Log("system", $"opens {intent}");
            return;
        }
        // An activity that is already running is resumed whatever its launch mode or the intent's
        // flags, while Android creates a new instance for the standard launch mode.
        if (Running.TryGetValue(type, out var running))
        {
            Log("activity", $"{type.Name} resumed");
            ((Activity)running).Resume();
            return;
        }
        var activity = (Activity)Activator.CreateInstance(type)!;
        Running[type] = activity;
        Log("activity", $"{type.Name} created");
        activity.Create();
    }

    public static void StartService(Intent intent)
    {
        var type = intent.Component!;
        Log("service", $"{type.Name} start requested");
        // OnStartCommand runs only when a later Wait reaches it on the looper; its flags are 0 and
        // startId is the post counter at that moment, while Android counts the starts of each
        // service from 1.
        PostAt(Now, () =>
        {
            if (!Running.TryGetValue(type, out var service))
                Running[type] = service = (Service)Activator.CreateInstance(type)!;
            ((Service)service).OnStartCommand(intent, 0, (int)_order);
        });
    }

    public static void StopService(Service service)
    {
        if (Running.Remove(service.GetType())) Log("service", $"{service.GetType().Name} stopped");
    }

    /// <summary>Delivers to the intent's receiver, or to each receiver whose filter lists the action.</summary>
    public static void Broadcast(Intent intent)
    {
        // Receivers found by their filters get no action containing BOOT unless the manifest asks
        // for RECEIVE_BOOT_COMPLETED, while Android holds back only its own boot broadcasts.
        var boot = intent.Action?.Contains("BOOT") == true && !_permissions.Contains("android.permission.RECEIVE_BOOT_COMPLETED");
        // Receivers are found from their class attributes alone, so Enabled and Exported have no
        // effect here, unlike on Android.
        var receivers = intent.Component is { } type ? [type]
            : _app.GetTypes().Where(t => !boot && t.IsSubclassOf(typeof(BroadcastReceiver))
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
        foreach (var receiver in receivers)
        {
            Log("broadcast", $"{receiver.Name} receives {intent.Action ?? "its intent"}");
            ((BroadcastReceiver)Activator.CreateInstance(receiver)!).OnReceive(App.Application.Context, intent);
        }
    }

    /// <summary>Sends MAIN with the categories to the activity whose intent filter declares them.</summary>
    private static void Open(params string[] categories)
    {
        var type = _app.GetTypes().First(t => t.GetCustomAttributes<IntentFilterAttribute>()
            .Any(f => f.Actions.Contains(Intent.ActionMain) && categories.All(f.Categories.Contains)));
        var intent = new Intent(App.Application.Context, type).SetAction(Intent.ActionMain).AddFlags(ActivityFlags.NewTask);
        foreach (var category in categories) intent.AddCategory(category);
        StartActivity(intent);
    }

    private static Page? Root => Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page;

    public static Page? CurrentPage => Root is NavigationPage navigation ? navigation.CurrentPage : Root;

    /// <summary>Runs one typed command; returns what it shows (for <c>screen</c>).</summary>
    public static string Run(string command)
    {
        var (verb, rest) = Split(command.Trim());
        var (name, text) = Split(rest);
        switch (verb)
        {
            case "launch": Open(Intent.CategoryLauncher); break;
            case "home": Open(Intent.CategoryHome, Intent.CategoryDefault); break;
            case "broadcast": Broadcast(new Intent(rest)); break;
            case "wait": Wait(long.Parse(rest)); break;
            case "type": ((Entry)Find(name)).Text = text; break;
            case "tap":
                var touched = Find(rest);
                if (touched is RadioButton radio) radio.IsChecked = true;
                else ((IButton)touched).Clicked();
                break;
            case "back": Foreground?.OnBackPressed(); break;
            case "up":
                if (Root is NavigationPage navigation && BackArrow(navigation.CurrentPage))
                    _ = navigation.PopAsync();
                break;
            case "js":
                var (target, method) = Split(name.Replace('.', ' '));
                var webView = CurrentPage?.GetVisualTreeDescendants().OfType<WebView>().FirstOrDefault()?.Handler?.PlatformView;
                if (webView is Webkit.WebView platform) platform.CallFromScript(target, method, text.Length > 0 ? text : null);
                else Log("webview", $"script error: no page script runs to call {name}");
                break;
            case "screen": return Screen();
            default: throw new ArgumentException($"unknown command: {command}");
        }
        return "";
    }

    /// <summary>Whether the navigation bar shows its back arrow over the page.</summary>
    private static bool BackArrow(Page page) => page.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(page);

    private static (string, string) Split(string text) =>
        text.IndexOf(' ') is var space and >= 0 ? (text[..space], text[(space + 1)..]) : (text, "");

    /// <summary>The elements that the page's XAML names, by name.</summary>
    private static Dictionary<Element, string> Names(Page page) =>
        page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Where(f => typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(page) is not null)
            .ToDictionary(f => (Element)f.GetValue(page)!, f => f.Name);

    /// <summary>The element named so in XAML, or the button or radio button with that text.</summary>
    private static Element Find(string nameOrText)
    {
        var page = CurrentPage ?? throw new InvalidOperationException("no app page on the screen");
        var names = Names(page);
        return page.GetVisualTreeDescendants().OfType<Element>().FirstOrDefault(e => names.GetValueOrDefault(e) == nameOrText
                   || e is Button { Text: var text } && text == nameOrText || e is RadioButton { Content: var content } && Equals(content, nameOrText))
               ?? throw new ArgumentException($"nothing on the screen is called {nameOrText}");
    }

    /// <summary>The current page: title, then each visible label, entry, radio button, button and WebView.</summary>
    public static string Screen()
    {
        if (CurrentPage is not { } page) return "screen: the system home\n";
        var names = Names(page);
        var screen = new StringBuilder($"screen: {page.GetType().Name} \"{page.Title}\"{(BackArrow(page) ? " (back arrow)" : "")}\n");
        void Show(Element element)
        {
            if (element is VisualElement { IsVisible: false }) return;
            var name = names.TryGetValue(element, out var named) ? " " + named : "";
            screen.Append(element switch
            {
                Label label => $"  label \"{label.Text}\"\n",
                Entry entry => $"  entry{name} \"{entry.Text}\"\n",
                RadioButton radio => $"  radio{name} \"{radio.Content}\"{(radio.IsChecked ? " (checked)" : "")}\n",
                Button button => $"  button{name} \"{button.Text}\"\n",
                WebView webView => $"  webview {(webView.Handler?.PlatformView as Webkit.WebView)?.Url}\n",
                _ => ""
            });
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>()) Show(child);
        }
        Show(page);
        return screen.ToString();
    }
}
