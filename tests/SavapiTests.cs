/*
 * These are xUnit tests for the static Savapi wrapper. They cover startup and shutdown, logging,
 * the engine version, malware-name files, on-access scanner callbacks, the cloud switch, engine
 * reload, exception messages and the default init properties. Most tests call Initialize first and
 * Uninitialize in a finally block, and they unsubscribe their handlers afterwards. This matters
 * because flags, event subscriptions, the log level and SavapiSdkBinPath are all static and carry
 * over into the next test. Each engine or names directory is a fresh temp directory, so runs never
 * share files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dalrotia.SavapiNET;
using Xunit;

/// <summary>
/// The wrapper and the engine keep process-wide state, so these tests run one at a time and leave
/// the engine uninitialized.
/// </summary>
public class SavapiTests
{
  private static string NewDirectory()
  {
    // The GUID in "N" format has no hyphens and makes each directory name unique. Nothing here
    // deletes these directories afterwards.
    return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "savapi-tests-" + Guid.NewGuid().ToString("N"))).FullName;
  }

  private static SavapiGlobalInitProperties Properties(string engineDirectory)
  {
    // Engine and VDF paths point at the same directory. Callers pass a path that does not exist to
    // force PathNotFound.
    return new SavapiGlobalInitProperties { ProductId = 7, EngineDirectoryPath = engineDirectory, VdfsDirectoryPath = engineDirectory };
  }

  [Fact]
  public void Initialize_StartsEngineAndCloudOnce()
  {
    // The test expects this short overload to start the cloud but not on-access scanning.
    Assert.Equal(Status.Success, Savapi.Initialize(7));
    try
    {
      Assert.True(Savapi.IsInitialized);
      Assert.True(Savapi.IsApcInitialized);
      Assert.False(Savapi.IsOnAccessInitialized);
      Assert.Equal(7u, Savapi.GlobalInitProperties.ProductId);
      // A second Initialize is refused and must not overwrite the stored properties, so the
      // product id stays 7 rather than 8.
      Assert.Equal(Status.AlreadyInitialized, Savapi.Initialize(8));
      Assert.Equal(7u, Savapi.GlobalInitProperties.ProductId);
    }
    finally
    {
      Savapi.Uninitialize();
    }
  }

  [Fact]
  public void Initialize_FailsWithoutLibraryOrEngineDirectory()
  {
    // Both values are saved first: the bin path is restored in finally, and the properties object
    // is compared by reference afterwards.
    string binPath = Savapi.SavapiSdkBinPath;
    SavapiGlobalInitProperties before = Savapi.GlobalInitProperties;
    Savapi.SavapiSdkBinPath = Path.Combine(NewDirectory(), "missing");
    try
    {
      // A missing library directory is expected to report Unknown, not PathNotFound.
      Assert.Equal(Status.Unknown, Savapi.Initialize(7));
    }
    finally
    {
      Savapi.SavapiSdkBinPath = binPath;
    }
    // Assert.Same checks that a failed Initialize leaves the very same properties object in place,
    // not just an equal copy.
    Assert.Same(before, Savapi.GlobalInitProperties);
    // With the library path restored, a missing engine directory is expected to give PathNotFound.
    Assert.Equal(Status.PathNotFound, Savapi.Initialize(Properties(Path.Combine(NewDirectory(), "missing")), ProtectionCloud.Enabled, OnAccessScan.Disabled, EngineReloadHandling.Automatic));
    Assert.Same(before, Savapi.GlobalInitProperties);
  }

  [Fact]
  public void Logging_PassesWrapperAndEngineMessagesAtTheLevelSet()
  {
    var messages = new List<string>();
    // Each entry is the level, a space and the text, which is why expectations read like "Info
    // Initialize process started".
    EventHandler<LoggerEventArgs> handler = (sender, e) => messages.Add(e.Level + " " + e.Message);
    Savapi.OnLoggerMessage += handler;
    try
    {
      Savapi.LogLevel = LoggingLevel.Info;
      Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Disabled, OnAccessScan.Disabled, EngineReloadHandling.Automatic);
      Assert.Contains("Info Initialize process started", messages);
      Assert.Contains(messages, m => m.StartsWith("Info engine initialized from"));

      // After raising the level, the uninitialize status line must still arrive, while the
      // Info-level "engine uninitialized" message must be filtered out.
      Savapi.LogLevel = LoggingLevel.Warning;
      messages.Clear();
      Savapi.Uninitialize();
      Assert.Contains(messages, m => m.Contains("SAVAPI_uninitialize :Status::Success"));
      Assert.DoesNotContain(messages, m => m.Contains("engine uninitialized"));
    }
    finally
    {
      Savapi.OnLoggerMessage -= handler;
      // Puts the level back to Warning so a failed assertion does not leave Info logging on for
      // later tests.
      Savapi.LogLevel = LoggingLevel.Warning;
    }
  }

  [Fact]
  public void Version_IsTheEngines()
  {
    // The version is read without calling Initialize first.
    Assert.Equal(new Version(1, 0, 3, 7), Savapi.Version);
  }

  [Fact]
  public void Scanners_ReadTheMalwareNamesFileUntilDisposed()
  {
    string names = NewDirectory();
    Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Disabled, OnAccessScan.Disabled, EngineReloadHandling.Automatic);
    try
    {
      // The extracted file must land in the given directory and must not be empty.
      Savapi.ExtractMalwareNames(names);
      string file = Savapi.GetMalwareNamesFile();
      Assert.Equal(names, Path.GetDirectoryName(file));
      Assert.True(new FileInfo(file).Length > 0);

      Scanner scanner = Savapi.CreateScanner();
      // A new scanner picks up the names file path as its option.
      Assert.Equal(file, scanner.Options.SavapiGetString(Options.SAVAPI_OPTION_MALWARE_NAMES_FILE));
      scanner.Dispose();
      // After Dispose the option still reads, but returns an empty string.
      Assert.Equal("", scanner.Options.SavapiGetString(Options.SAVAPI_OPTION_MALWARE_NAMES_FILE));
    }
    finally
    {
      Savapi.Uninitialize();
    }
  }

  [Fact]
  public void OnAccess_PlacesAndReleasesOneScannerPerThread()
  {
    var handles = new HashSet<IntPtr>();
    var placed = new List<Scanner>();
    var released = new List<Scanner>();
    EventHandler<OnAccessInstanceEventArgs> onInit = (sender, e) =>
    {
      IntPtr handle = e.Handle;
      // The handle is read again after the constructor, because it is passed by ref and may
      // change.
      e.scanner = new Scanner(ref handle);
      handles.Add(handle);
      placed.Add(e.scanner);
    };
    EventHandler<OnAccessInstanceEventArgs> onUninit = (sender, e) => released.Add(e.scanner);
    Savapi.OnAccessScannerInitCallback += onInit;
    Savapi.OnAccessScannerUninitCallback += onUninit;
    try
    {
      Assert.Equal(Status.Success, Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Disabled, OnAccessScan.Enabled, EngineReloadHandling.Automatic));
      Assert.True(Savapi.IsOnAccessInitialized);
      Assert.Equal(Status.Success, Savapi.OnAccessCreateScanners());
      // The HashSet drops duplicates, so 6 means six distinct scanner handles.
      Assert.Equal(6, handles.Count);
      Assert.Equal(Status.Success, Savapi.OnAccessStartScan());
      Assert.Equal(Status.Success, Savapi.OnAccessStopScan());
      // A further Initialize while on-access is running is refused.
      Assert.Equal(Status.AlreadyInitialized, Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Disabled, OnAccessScan.Enabled, EngineReloadHandling.Automatic));
      Assert.Equal(Status.Success, Savapi.UninitializeOA());
      Assert.False(Savapi.IsOnAccessInitialized);
      // List equality compares order, so scanners must be released in the order they were placed.
      Assert.Equal(placed, released);

      // Started again, on-access releases the new scanners and not the first ones.
      placed.Clear();
      released.Clear();
      // In this second round a full Uninitialize, not UninitializeOA, must release the six new
      // scanners.
      Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Disabled, OnAccessScan.Enabled, EngineReloadHandling.Automatic);
      Assert.Equal(Status.Success, Savapi.OnAccessCreateScanners());
      Savapi.Uninitialize();
      Assert.Equal(6, placed.Count);
      Assert.Equal(placed, released);
    }
    finally
    {
      Savapi.OnAccessScannerInitCallback -= onInit;
      Savapi.OnAccessScannerUninitCallback -= onUninit;
      // Runs again in case an assertion failed before the second shutdown.
      Savapi.Uninitialize();
    }
  }

  [Fact]
  public void CloudSwitch_SetsTheScanAction()
  {
    // Turns the cloud off first to start from a known state: the scan action is Stop when the
    // cloud is off and Continue when it is on.
    Savapi.APCUnInitialize();
    Assert.Equal(ApcScanResult.Stop, Scanner.ApcScanAction);
    Assert.False(Savapi.IsApcInitialized);
    Savapi.APCInitialize();
    Assert.Equal(ApcScanResult.Continue, Scanner.ApcScanAction);
    Assert.True(Savapi.IsApcInitialized);
    Savapi.APCUnInitialize();
  }

  [Fact]
  public void ReloadEngine_MovesEngineFilesAndSignalsTheScanners()
  {
    string engine = NewDirectory();
    File.WriteAllText(Path.Combine(engine, "engine.dat"), "engine");
    var events = new List<ReloadEvent>();
    EventHandler<ReloadEngineEventArgs> onScanner = (sender, e) => events.Add(e.Event);
    // EngineReloaded is declared with plain EventArgs, so the argument is cast to read the event.
    EventHandler<EventArgs> onReloaded = (sender, e) => events.Add(((ReloadEngineEventArgs)e).Event);
    Scanner.EngineReload += onScanner;
    Savapi.EngineReloaded += onReloaded;
    try
    {
      Savapi.Initialize(Properties(engine), ProtectionCloud.Disabled, OnAccessScan.Disabled, EngineReloadHandling.Automatic);
      try
      {
        Savapi.ReloadEngine();
      }
      finally
      {
        Savapi.Uninitialize();
      }
      // The scanner reinitialization signal must come before the reload-done signal.
      Assert.Equal(new[] { ReloadEvent.ReinitializeScanner, ReloadEvent.SignalReloadDone }, events.ToArray());
      Assert.Empty(Directory.GetFiles(engine));
      // The engine files are expected in exactly one sibling directory named after the engine path
      // plus a dot and a suffix.
      Assert.True(File.Exists(Path.Combine(Assert.Single(Directory.GetDirectories(Path.GetDirectoryName(engine)), d => d.StartsWith(engine + ".")), "engine.dat")));
    }
    finally
    {
      Scanner.EngineReload -= onScanner;
      Savapi.EngineReloaded -= onReloaded;
    }
  }

  [Fact]
  public void Uninitialize_ShutsDownSoTheEngineStartsAgain()
  {
    // Cloud is enabled here so the test can check that Uninitialize clears both flags.
    Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Enabled, OnAccessScan.Disabled, EngineReloadHandling.Automatic);
    Savapi.Uninitialize();
    Assert.False(Savapi.IsInitialized);
    Assert.False(Savapi.IsApcInitialized);
    Assert.Equal(Status.Success, Savapi.Initialize(Properties(NewDirectory()), ProtectionCloud.Disabled, OnAccessScan.Disabled, EngineReloadHandling.Automatic));
    Savapi.Uninitialize();
  }

  [Fact]
  public void SavapiException_MessageNamesTheStatus()
  {
    Assert.Equal("Status: NotInitialized", new SavapiException(Status.NotInitialized).Message);
    var exception = new SavapiException("Load failed", Status.Unknown);
    // The custom message and "Status: " are joined with no separator.
    Assert.Equal("Load failedStatus: Unknown", exception.Message);
    Assert.Equal(Status.Unknown, exception.Code);
  }

  [Fact]
  public void GlobalInitProperties_DefaultToTheBinPathAndCloneApart()
  {
    var properties = new SavapiGlobalInitProperties();
    Assert.Equal(Savapi.SavapiSdkBinPath, properties.EngineDirectoryPath);
    // By default the key file is HBEDV.KEY under the bin path, and the API version is 5.3.
    Assert.Equal(Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY"), properties.KeyFileName);
    Assert.Equal(5u, properties.ApiMajorVersion);
    Assert.Equal(3u, properties.ApiMinorVersion);
    SavapiGlobalInitProperties clone = properties.Clone();
    // Changing the clone must not touch the original.
    clone.EngineDirectoryPath = "moved";
    Assert.Equal(Savapi.SavapiSdkBinPath, properties.EngineDirectoryPath);
  }
}
