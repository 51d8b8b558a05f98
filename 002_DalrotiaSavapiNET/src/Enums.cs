/*
 * Enumerations passed to and from the native engine. Each member takes the default numbering,
 * counting from zero in the declared order, so a native integer code maps to a member by its
 * position.
 */
namespace Dalrotia.SavapiNET
{
  /// <summary>
  /// Status codes returned by the engine.
  /// </summary>
  public enum Status
  {
    /// <summary>
    /// Success is zero and the rest count up from 1, so PathNotFound is 5.
    /// </summary>
    Success = 0,
    Unknown,
    AlreadyInitialized,
    NotInitialized,
    InvalidParameter,
    PathNotFound
  }

  public enum LoggingLevel
  {
    Info,
    Warning
  }

  public enum ProtectionCloud
  {
    Enabled,
    Disabled
  }

  public enum OnAccessScan
  {
    Enabled,
    Disabled
  }

  public enum EngineReloadHandling
  {
    Automatic
  }

  public enum ApcScanMode
  {
    ModeFull
  }

  public enum ApcScanResult
  {
    Continue,
    Stop
  }

  public enum ReloadEvent
  {
    ReleaseScannerForEngineReload,
    ReinitializeScanner,
    SignalReloadDone
  }
}
