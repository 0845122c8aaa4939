/*
 * Prepares a native Android WebView for the kiosk page and builds a script that sends page speech
 * to device text-to-speech. Apply starts speech and audio, loosens the view settings, turns on
 * cookies and registers the bridge object. The script then replaces the page's speak functions so
 * they try that bridge first and fall back to the originals.
 */
using Android.Webkit;

namespace FalconDigital;

/// <summary>MainPage WebView&apos;i TTS + ses + çerez için yapılandırır.</summary>
public static class AndroidWebViewSetup
{
    public static void Apply(Android.Webkit.WebView nativeWebView)
    {
        NativeTts.EnsureStarted();
        KioskPlatform.PrepareAudio();

        var s = nativeWebView.Settings;
        s.JavaScriptEnabled = true;
        s.DomStorageEnabled = true;
        s.DatabaseEnabled = true;
        // Lets page audio and speech start without a tap, since an unattended kiosk gets no user
        // gesture.
        s.MediaPlaybackRequiresUserGesture = false;
        s.JavaScriptCanOpenWindowsAutomatically = true;
        s.SetSupportMultipleWindows(false);
        s.LoadWithOverviewMode = true;
        s.UseWideViewPort = true;
        if (OperatingSystem.IsAndroidVersionAtLeast(21))
            s.MixedContentMode = MixedContentHandling.AlwaysAllow;
        try
        {
            var cm = CookieManager.Instance;
            cm?.SetAcceptCookie(true);
            if (OperatingSystem.IsAndroidVersionAtLeast(21))
                cm?.SetAcceptThirdPartyCookies(nativeWebView, true);
        }
        catch { }

        nativeWebView.SetLayerType(Android.Views.LayerType.Hardware, null);
        nativeWebView.AddJavascriptInterface(new TtsJsBridge(), "FalconDigitalTts");
    }

    public static string BuildInjectScript(string displayName)
    {
        // Backslashes are doubled before quotes are escaped, so O'Neil becomes O\'Neil inside the
        // single-quoted literal and the added backslash is not doubled again.
        var dn = (displayName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
        return
            "(function(){try{" +
            $"var dn='{dn}';" +
            "if(dn){document.cookie='FalconDigitalDn='+encodeURIComponent(dn)+'; path=/; max-age=31536000; SameSite=Lax';}" +
            "function ns(t){try{if(window.FalconDigitalTts&&window.FalconDigitalTts.speak){window.FalconDigitalTts.speak(String(t||''));return true;}}catch(e){}return false;}" +
            "var o=window.fgSpeakPrice;window.fgSpeakPrice=function(p){if(ns(p))return;if(typeof o==='function')return o(p);};" +
            "if(window.speechSynthesis&&window.speechSynthesis.speak){var sp=window.speechSynthesis.speak.bind(window.speechSynthesis);" +
            "window.speechSynthesis.speak=function(u){if(u&&ns(u.text))return;return sp(u);};}" +
            "}catch(e){}})();";
    }
}
