namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;

  #endregion

  /// <summary>
  /// A log message of the wrapper or of the engine.
  /// </summary>
  public class LoggerEventArgs : EventArgs
  {
    public LoggerEventArgs(LoggingLevel level, string message)
    {
      Level = level;
      Message = message;
    }

    public LoggingLevel Level { get; private set; }

    public string Message { get; private set; }
  }

  /// <summary>
  /// An on-access instance of the engine. Subscribers to the init event place the scanner for it on
  /// scanner.
  /// </summary>
  public class OnAccessInstanceEventArgs : EventArgs
  {
    public Scanner scanner;

    public OnAccessInstanceEventArgs(ref IntPtr savapi_fd)
    {
      Handle = savapi_fd;
    }

    public IntPtr Handle { get; private set; }
  }

  public class ReloadEngineEventArgs : EventArgs
  {
    public ReloadEngineEventArgs(ReloadEvent reloadEvent)
    {
      Event = reloadEvent;
    }

    public ReloadEvent Event { get; private set; }
  }

  internal static class EventHandlerExtensions
  {
    /// <summary>
    /// Calls the handler when there is one.
    /// </summary>
    internal static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T args)
    {
      if (handler != null)
        handler(sender, args);
    }
  }

  /// <summary>
  /// The scanner placed for an on-access instance.
  /// </summary>
  internal class OnAccessPtrScanners
  {
    public IntPtr savapi_fd;
    public Scanner scanner;
  }

  /// <summary>
  /// Global on-access settings; none are set through the wrapper yet.
  /// </summary>
  public class OnAccess
  {
  }

  /// <summary>
  /// Global false positive control settings; none are set through the wrapper yet.
  /// </summary>
  public class FalsePositiveControl
  {
  }

  /// <summary>
  /// Global engine options; none are set through the wrapper yet.
  /// </summary>
  internal class SavapiGlobalOptions
  {
  }

  /// <summary>
  /// Engine updates; none are run through the wrapper yet.
  /// </summary>
  public class Updater
  {
  }
}
