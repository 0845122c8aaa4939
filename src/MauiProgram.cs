/*
 * Builds the app and registers the font and the Blazor WebView services. It also adds a WebView
 * handler mapping, so the Android view of each MAUI WebView gets the settings and speech bridge
 * from AndroidWebViewSetup.Apply.
 */
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Handlers;

namespace FalconDigital;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
            });
        builder.Services.AddMauiBlazorWebView();
        Microsoft.Maui.Handlers.WebViewHandler.Mapper.AppendToMapping("FalconDigitalWebView", (handler, view) =>
        {
            if (handler.PlatformView is global::Android.Webkit.WebView nativeWebView)
                AndroidWebViewSetup.Apply(nativeWebView);
        });
        return builder.Build();
    }
}
