/*
 * Android application entry point: it passes the JNI handle to MauiApplication and builds the app
 * from MauiProgram.CreateMauiApp.
 */
using Android.App;
using Android.Runtime;
using Microsoft.Maui.Hosting;

namespace FalconDigital;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
