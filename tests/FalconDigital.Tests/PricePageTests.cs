/*
 * Checks the main page of a configured kiosk. Launch loads the price URL once and evaluates a
 * script that holds the display name. The WebView has JavaScript and DOM storage enabled and a
 * TtsJsBridge registered as FalconDigitalTts. Speech requested by page script waits for the
 * engine's init, and only the last text is spoken, in tr_TR. Without a Turkish voice the en_US
 * locale speaks instead.
 */
using Android;
using Android.Content;
using Microsoft.Maui.Storage;

namespace FalconDigital.Tests;

public class PricePageTests
{
    /// <summary>
    /// {0} is the spoken text and {1} the engine locale; rate 0.95, Flush mode and the utterance id
    /// are fixed.
    /// </summary>
    private const string Spoken = "[tts] speak \"{0}\" {1} rate 0.95 Flush falcon-digital-price";

    [Fact]
    public void A_configured_kiosk_loads_the_price_page_with_the_speech_bridge()
    {
        Kiosk.BootConfigured("8080", "O'Brien Market");
        Phone.Run("launch");
        Assert.Matches(@"^\[webview\] load http://127\.0\.0\.1:8080/FiyatGor/FiyatGor\.aspx\?t=\d{12}&displayName=O%27Brien%20Market$",
            Assert.Single(Phone.Events, e => e.StartsWith("[webview] load")));
        // The apostrophe in O'Brien is backslash-escaped inside the single-quoted dn string of the
        // evaluated script.
        Assert.Contains(Phone.Events, e => e.StartsWith("[webview] eval") && e.Contains(@"var dn=\'O\\\'Brien Market\'"));
        var webView = (Android.Webkit.WebView)Phone.CurrentPage!.GetVisualTreeDescendants().OfType<WebView>().Single().Handler!.PlatformView!;
        Assert.True(webView.Settings.JavaScriptEnabled && webView.Settings.DomStorageEnabled);
        Assert.IsType<TtsJsBridge>(webView.JavascriptInterfaces["FalconDigitalTts"]);

        // With the preferences cleared, a new MainPage sends the user to SettingsPage.
        Preferences.Clear();
        Application.Current!.MainPage = new NavigationPage(new MainPage());
        Assert.IsType<SettingsPage>(Phone.CurrentPage);
    }

    [Fact]
    public void Page_speech_is_spoken_in_turkish_once_the_engine_is_ready()
    {
        Kiosk.BootConfigured();
        Phone.Run("launch");
        ((Android.Media.AudioManager)Android.App.Application.Context.GetSystemService(Context.AudioService)!).SetStreamMute(Android.Media.Stream.Music, true);
        // Both calls come before the engine's init has run, so nothing is spoken yet.
        Kiosk.Run("js FalconDigitalTts.speak 12,50 TL", "js FalconDigitalTts.speak 13,75 TL");
        Assert.DoesNotContain(Phone.Events, e => e.StartsWith("[tts] speak"));

        Phone.Wait(100);
        // After the wait only 13,75 TL is spoken, so the earlier request is dropped.
        Assert.Equal(string.Format(Spoken, "13,75 TL", "tr_TR"), Assert.Single(Phone.Events, e => e.StartsWith("[tts] speak")));
        // Speaking also sets the music volume to 7 of 15 and unmutes the stream muted above.
        Assert.Contains("[audio] Music volume 7 of 15", Phone.Events);
        Assert.Contains("[audio] Music unmuted", Phone.Events);

        var count = Phone.Events.Count;
        // Text made only of spaces logs nothing at all.
        Phone.Run("js FalconDigitalTts.speak  ");
        Assert.Equal(count, Phone.Events.Count);
        Phone.Run("js FalconDigitalTts.cancel");
        Assert.Equal("[tts] stop", Phone.Events[^1]);
    }

    [Fact]
    public void Without_a_turkish_voice_the_default_locale_speaks()
    {
        Kiosk.BootConfigured();
        Android.Speech.Tts.TextToSpeech.InstalledLocales.Remove("tr_TR");
        // With tr_TR removed, the language cannot be set, and the default locale en_US speaks.
        Kiosk.Run("launch", "js FalconDigitalTts.speak 5 TL", "wait 0");
        Assert.Equal(string.Format(Spoken, "5 TL", "en_US"), Phone.Events[^1]);
    }
}
