// Stand-in for MAUI's Android layer (MauiApplication, MauiAppCompatActivity, the platform handlers,
// preferences and dispatcher) and for Microsoft.AspNetCore.Components.WebView.Maui, over the real
// Microsoft.Maui.Controls on plain net10.0.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : Android.App.Application
    {
        /// <summary>Installs preferences and the dispatcher, then builds the app and resolves it.</summary>
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
        {
            typeof(Preferences).GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, [new FilePreferences(Android.Phone.DataFolder)]);
            DispatcherProvider.SetCurrent(new LooperDispatcher());
            Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }

        public static MauiApplication Current { get; private set; } = null!;
        public IServiceProvider Services { get; }
        public IApplication Application { get; }

        protected abstract MauiApp CreateMauiApp();
    }

    public class MauiAppCompatActivity : Android.App.Activity
    {
        /// <summary>Creates and activates the MAUI window; each page gets a handler as it appears.</summary>
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var app = MauiApplication.Current;
            var context = new MauiContext(new AlertServices(app.Services));
            var window = (Window)app.Application.CreateWindow(null);
            var windowHandler = new StandInWindowHandler();
            windowHandler.SetMauiContext(context);
            window.Handler = windowHandler;
            GiveHandlers(window.Page!, context);
            ((Controls.Application)app.Application).PageAppearing += (_, page) => GiveHandlers(page, context);
            ((IWindow)window).Created();
            ((IWindow)window).Activated();
        }

        /// <summary>
        /// Only navigation pages, pages and WebViews get a handler here, while MAUI gives every
        /// element in the tree a platform handler.
        /// </summary>
        private static void GiveHandlers(Element element, IMauiContext context)
        {
            if (element.Handler is null && element switch
                {
                    NavigationPage => new StandInNavigationHandler(),
                    Page => new StandInPageHandler(),
                    Controls.WebView => new StandInWebViewHandler(),
                    _ => (IElementHandler?)null
                } is { } handler)
            {
                handler.SetMauiContext(context);
                element.Handler = handler;
            }
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
                GiveHandlers(child, context);
        }
    }

    /// <summary>Answers MAUI's request for the platform alert: printed and dismissed.</summary>
    internal sealed class AlertServices(IServiceProvider services) : IKeyedServiceProvider
    {
        private static readonly Func<Page, AlertArguments, Task<bool>> Alert = (_, alert) =>
        {
            Android.Phone.Log("alert", $"{alert.Title}: {alert.Message}");
            return Task.FromResult(false);
        };

        public object? GetService(Type serviceType) => services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            Equals(serviceKey, "Microsoft.Maui.Controls.DisplayAlert") ? Alert : ((IKeyedServiceProvider)services).GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for {serviceKey}");
    }

    internal sealed class StandInWindowHandler : WindowHandler
    {
        protected override object CreatePlatformElement() => new();
    }

    internal sealed class StandInPageHandler : PageHandler
    {
        protected override object CreatePlatformView() => new();
    }

    internal sealed class StandInNavigationHandler() : NavigationViewHandler(Mapper, Commands)
    {
        /// <summary>
        /// Navigation finishes at once with the requested stack and no platform view changes, while
        /// MAUI's Android handler reports it only once the platform navigation is done.
        /// </summary>
        private static readonly CommandMapper<IStackNavigationView, NavigationViewHandler> Commands = new(CommandMapper)
        {
            [nameof(IStackNavigation.RequestNavigation)] = (_, view, request) =>
                view.NavigationFinished(((NavigationRequest)request!).NavigationStack)
        };

        protected override object CreatePlatformView() => new();
    }

    /// <summary>Hosts the platform WebView: Source loads the URL, scripts are evaluated.</summary>
    internal sealed class StandInWebViewHandler() : WebViewHandler(Properties, Commands)
    {
        private static readonly PropertyMapper<IWebView, WebViewHandler> Properties = new(Mapper)
        {
            [nameof(IWebView.Source)] = (handler, view) =>
            {
                // Only URL sources load here, and Navigated reports success at once, while MAUI's
                // Android handler also loads HTML sources and reports the outcome when the page
                // finishes.
                if (view.Source is not UrlWebViewSource { Url: { } url }) return;
                ((Android.Webkit.WebView)handler.PlatformView).LoadUrl(url);
                view.Navigated(WebNavigationEvent.NewPage, url, WebNavigationResult.Success);
            }
        };

        private static readonly CommandMapper<IWebView, WebViewHandler> Commands = new(CommandMapper)
        {
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, _, request) =>
            {
                // The script's result is always null here, while MAUI returns the value the script
                // produced, as a string.
                var evaluate = (EvaluateJavaScriptAsyncRequest)request!;
                ((Android.Webkit.WebView)handler.PlatformView).EvaluateJavascript(evaluate.Script);
                evaluate.SetResult(null!);
            }
        };

        protected override object CreatePlatformView() => new Android.Webkit.WebView();
    }

    /// <summary>Runs on the main thread at once; delayed work goes through the main looper.</summary>
    internal sealed class LooperDispatcher : IDispatcher, IDispatcherProvider
    {
        public bool IsDispatchRequired => false;

        /// <summary>
        /// Runs the action inline, while MAUI's Android dispatcher posts it to the main looper's
        /// queue and returns.
        /// </summary>
        public bool Dispatch(Action action)
        {
            action();
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Android.Phone.PostAt(Android.Phone.Now + (long)delay.TotalMilliseconds, action);
            return true;
        }

        /// <summary>
        /// MAUI returns a timer that runs on the main looper, while this stub throws instead.
        /// </summary>
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException();

        public IDispatcher? GetForCurrentThread() => this;
    }

    /// <summary>The app's preferences, kept with their types in a file in the phone's data folder.</summary>
    internal sealed class FilePreferences : IPreferences
    {
        private readonly string _file;
        private readonly Dictionary<string, object> _values = new();

        public FilePreferences(string folder)
        {
            Directory.CreateDirectory(folder);
            _file = Path.Combine(folder, "preferences.json");
            if (!File.Exists(_file)) return;
            foreach (var (key, typed) in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(_file))!)
                _values[key] = Convert.ChangeType(typed[1], Type.GetType(typed[0])!, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The sharedName is ignored, so all names share one store, while MAUI keeps a separate
        /// Android shared preferences file for each name.
        /// </summary>
        public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(key);

        public void Remove(string key, string? sharedName = null)
        {
            _values.Remove(key);
            Save();
        }

        public void Clear(string? sharedName = null)
        {
            _values.Clear();
            Save();
        }

        public void Set<T>(string key, T value, string? sharedName = null)
        {
            if (value is null) _values.Remove(key);
            else _values[key] = value;
            Save();
        }

        public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
            _values.TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;

        private void Save() => File.WriteAllText(_file, JsonSerializer.Serialize(_values.ToDictionary(p => p.Key,
            p => new[] { p.Value.GetType().FullName!, Convert.ToString(p.Value, CultureInfo.InvariantCulture)! })));
    }
}

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>Hands on to the served Microsoft.AspNetCore.Components.WebView.</summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
    }
}
