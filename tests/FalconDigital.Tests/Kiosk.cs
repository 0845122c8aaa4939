using System.Reflection;
using Android;
using FalconDigital;

// The phone stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FalconDigital.Tests;

internal static class Kiosk
{
    /// <summary>Starts the phone as a new process on a data folder, a new empty one unless given.</summary>
    public static string Boot(string? dataFolder = null)
    {
        dataFolder ??= Directory.CreateTempSubdirectory().FullName;
        typeof(NativeTts).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        Phone.Boot(typeof(MainApplication).Assembly, dataFolder);
        return dataFolder;
    }

    /// <summary>A phone restarted after its kiosk was set up for the local server on this machine.</summary>
    public static void BootConfigured(string port = "1150", string displayName = "DEMO")
    {
        var dataFolder = Boot();
        KioskSettings.SaveLocal("127.0.0.1", port, displayName);
        Boot(dataFolder);
    }

    public static void Run(params string[] commands)
    {
        foreach (var command in commands) Phone.Run(command);
    }
}
