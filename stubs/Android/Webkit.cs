// Stand-in for the Android platform: Android.Webkit and Android.Speech.Tts, the members the app calls.
// The WebView keeps its settings and JavaScript interfaces and logs what it loads and evaluates; the
// TTS engine logs what it speaks.
using System.Globalization;
using System.Reflection;
using Android.Content;
using Android.OS;
using Java.Util;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public enum MixedContentHandling { AlwaysAllow, NeverAllow, CompatibilityMode }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool SupportMultipleWindows { get; private set; }
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;

        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager? Instance { get; } = new();

        public bool AcceptCookie { get; private set; }

        public void SetAcceptCookie(bool accept) => AcceptCookie = accept;

        /// <summary>
        /// This stub ignores both arguments and stores nothing, whereas Android's CookieManager
        /// records the third-party cookie setting for that WebView.
        /// </summary>
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) { }
    }

    public class WebView : Java.Lang.Object
    {
        public WebSettings Settings { get; } = new();
        public Views.LayerType LayerType { get; private set; }
        public string? Url { get; private set; }
        public Dictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new();

        public void SetLayerType(Views.LayerType layerType, object? paint) => LayerType = layerType;

        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => JavascriptInterfaces[name] = obj;

        public void LoadUrl(string url)
        {
            Url = url;
            Phone.Log("webview", "load " + url);
        }

        public void EvaluateJavascript(string script) => Phone.Log("webview", "eval " + script.ReplaceLineEndings(" "));

        /// <summary>What page script does with <c>window.NAME.METHOD(ARG)</c>.</summary>
        public void CallFromScript(string name, string method, string? arg)
        {
            var target = JavascriptInterfaces.GetValueOrDefault(name);
            var exported = target?.GetType().GetMethods().FirstOrDefault(m =>
                m.IsDefined(typeof(JavascriptInterfaceAttribute)) && m.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method);
            if (exported is null)
                Phone.Log("webview", $"script error: window.{name}.{method} is not a function");
            else
                exported.Invoke(target, exported.GetParameters().Length == 0 ? [] : [arg]);
        }
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult { Error = -1, Success = 0 }

    public enum LanguageAvailableResult { NotSupported = -2, MissingData = -1, Available = 0, CountryAvailable = 1 }

    public enum QueueMode { Flush = 0, Add = 1 }

    /// <summary>The device's engine: calls OnInit later through the main looper.</summary>
    public class TextToSpeech : Java.Lang.Object
    {
        /// <summary>The locales whose voices the engine has; a test may take one away.</summary>
        public static HashSet<string> InstalledLocales { get; } = [];

        private Locale _locale = Locale.Default;
        private float _rate = 1;

        /// <summary>
        /// This stub always reports Success to OnInit, posted for the current time, whereas
        /// Android's engine can report Error.
        /// </summary>
        public TextToSpeech(Context context, IOnInitListener listener) =>
            Phone.PostAt(Phone.Now, () => listener.OnInit(OperationResult.Success));

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        public LanguageAvailableResult SetLanguage(Locale locale)
        {
            // This stub returns only NotSupported, for a locale missing from InstalledLocales, or
            // CountryAvailable; Android can also return Available, CountryVarAvailable or
            // MissingData.
            if (!InstalledLocales.Contains(locale.ToString())) return LanguageAvailableResult.NotSupported;
            _locale = locale;
            return LanguageAvailableResult.CountryAvailable;
        }

        public OperationResult SetSpeechRate(float speechRate)
        {
            _rate = speechRate;
            return OperationResult.Success;
        }

        public OperationResult Stop()
        {
            Phone.Log("tts", "stop");
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle? parameters, string? utteranceId = null)
        {
            Phone.Log("tts", string.Create(CultureInfo.InvariantCulture, $"speak \"{text}\" {_locale} rate {_rate} {queueMode} {utteranceId}").TrimEnd());
            return OperationResult.Success;
        }
    }
}
