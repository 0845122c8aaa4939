// Stand-in for the phone: creates the app's [Application] class as Android does, then takes the
// user's touches as typed commands from standard input, one a line, and prints the event log as it
// grows. Usage: dotnet run --project stubs/Device [-- DATA_FOLDER]   (default: ./device-data)
Android.Phone.Echo = Console.WriteLine;
Android.Phone.Boot(typeof(FalconDigital.MainApplication).Assembly, args.Length > 0 ? args[0] : "device-data");
while (Console.ReadLine() is { } line)
{
    if (line.Trim().Length == 0) continue;
    try
    {
        Console.Write(Android.Phone.Run(line));
    }
    catch (Exception e)
    {
        Console.WriteLine($"! {line}: {(e.InnerException ?? e).Message}");
    }
}
