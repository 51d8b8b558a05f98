namespace notifierlib
{
  using System;
  using System.IO;

  public static class cGlobalSettings
  {
    /// <summary>
    /// Format of the configured start times and of the stored run times, parsed in the invariant culture.
    /// </summary>
    public static string strInstallDateTimeFormat = "MM/dd/yyyy HH:mm:ss";

    public static cLogger oLogger = new cLogger(Path.Combine(Path.GetTempPath(), "notifierlib.log"));
  }

  /// <summary>
  /// Appends log entries to a text file.
  /// </summary>
  public class cLogger
  {
    public readonly string strLogFilePath;

    public cLogger(string logFilePath)
    {
      strLogFilePath = logFilePath;
    }

    public void WriteLogException(string message, Exception ex)
    {
      lock (this)
      {
        File.AppendAllText(strLogFilePath, DateTime.Now.ToString(cGlobalSettings.strInstallDateTimeFormat) + " " + message + ex + Environment.NewLine);
      }
    }
  }
}
