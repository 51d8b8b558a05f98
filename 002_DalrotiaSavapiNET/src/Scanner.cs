namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;
  using System.Text;
  using System.Threading;

  #endregion

  /// <summary>
  /// A scanner bound to one engine instance.
  /// </summary>
  public class Scanner : IDisposable
  {
    /// <summary>
    /// What scanners do with Protection Cloud lookups.
    /// </summary>
    public static ApcScanResult ApcScanAction = ApcScanResult.Continue;

    /// <summary>
    /// Held while the scanners are told about an engine reload.
    /// </summary>
    public static Mutex globalMutex = new Mutex();

    /// <summary>
    /// Tells the scanners to release their instances or to reinitialize after an engine reload.
    /// </summary>
    public static EventHandler<ReloadEngineEventArgs> EngineReload;

    private IntPtr instance;

    /// <summary>
    /// On-access instances belong to the engine, which releases them itself.
    /// </summary>
    private readonly bool ownsInstance;

    /// <summary>
    /// Creates a new engine instance, released by Dispose.
    /// </summary>
    public Scanner()
    {
      Savapi.CheckResult(NativeMethods.SAVAPI_create_instance(ref instance));
      ownsInstance = true;
      Options = new Options(instance);
    }

    /// <summary>
    /// Wraps an on-access instance of the engine.
    /// </summary>
    public Scanner(ref IntPtr savapi_fd)
    {
      instance = savapi_fd;
      Options = new Options(instance);
    }

    public Options Options { get; private set; }

    public void Dispose()
    {
      if (ownsInstance && instance != IntPtr.Zero)
        Savapi.CheckResult(NativeMethods.SAVAPI_release_instance(ref instance));
    }
  }

  /// <summary>
  /// The engine options of one scanner's instance.
  /// </summary>
  public class Options
  {
    public const UInt32 SAVAPI_OPTION_MALWARE_NAMES_FILE = 1;

    private const int MaxValueLength = 32767;

    private readonly IntPtr instance;

    internal Options(IntPtr instance)
    {
      this.instance = instance;
    }

    /// <summary>
    /// Reads a string option of the engine.
    /// </summary>
    public string SavapiGetString(UInt32 option)
    {
      StringBuilder value = new StringBuilder(MaxValueLength);
      UInt32 size = (UInt32)value.Capacity;
      Savapi.CheckResult(NativeMethods.SAVAPI_get(instance, option, value, ref size));
      return value.ToString();
    }
  }
}
