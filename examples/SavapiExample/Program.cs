// Drives the engine through Dalrotia.SavapiNET the way the product does and prints what came back.
using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.SavapiNET;

class Program
{
  static void Main()
  {
    // Collects the wrapper's log messages so they can be printed after the run.
    var log = new List<string>();
    Savapi.OnLoggerMessage += (sender, e) => log.Add(e.Level + ": " + e.Message);
    Savapi.LogLevel = LoggingLevel.Info;

    // The tick count in the name gives a fresh directory on each run.
    string engineDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "savapi-example-engine-" + DateTime.Now.Ticks)).FullName;
    // Puts one file in the directory, so the engine directory is not empty.
    File.WriteAllText(Path.Combine(engineDirectory, "engine.dat"), "engine files");
    var properties = new SavapiGlobalInitProperties { ProductId = 1, EngineDirectoryPath = engineDirectory, VdfsDirectoryPath = engineDirectory };
    Console.WriteLine("Initialize: {0}", Savapi.Initialize(properties, ProtectionCloud.Enabled, OnAccessScan.Enabled, EngineReloadHandling.Automatic));
    Console.WriteLine("Version {0}; initialized {1}, cloud {2}, on-access {3}", Savapi.Version, Savapi.IsInitialized, Savapi.IsApcInitialized, Savapi.IsOnAccessInitialized);

    int onAccessScanners = 0;
    // Wraps each on-access handle in a Scanner built through the ref constructor, which does not
    // own the instance, and hands it back on e.scanner.
    Savapi.OnAccessScannerInitCallback += (sender, e) =>
    {
      // Copied into a local because the Scanner constructor takes the handle by ref, and a
      // property such as Handle cannot be passed by ref.
      IntPtr handle = e.Handle;
      e.scanner = new Scanner(ref handle);
      onAccessScanners++;
    };
    // Arguments are evaluated left to right, so the scanners are created before the counter is
    // read, and the count includes every handler run during creation.
    Console.WriteLine("On-access scanners: {0}, {1} placed", Savapi.OnAccessCreateScanners(), onAccessScanners);
    Console.WriteLine("Start scan: {0}; stop scan: {1}", Savapi.OnAccessStartScan(), Savapi.OnAccessStopScan());

    string namesDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "savapi-example-names-" + DateTime.Now.Ticks)).FullName;
    Savapi.ExtractMalwareNames(namesDirectory);
    Console.WriteLine("Malware names file: {0}", Savapi.GetMalwareNamesFile());

    // Subscribed before the reload call so that events raised by it can be printed.
    Savapi.EngineReloaded += (sender, e) => Console.WriteLine("Engine reloaded: {0}", ((ReloadEngineEventArgs)e).Event);
    Savapi.ReloadEngine();
    Savapi.Uninitialize();

    Console.WriteLine("Log:");
    foreach (string line in log)
      Console.WriteLine("  " + line);
  }
}
