namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;
  using System.IO;

  #endregion

  /// <summary>
  /// Moves the engine files into a new directory beside the engine directory, so the engine can be
  /// reloaded from there.
  /// </summary>
  internal class EngineReloadHelper : IDisposable
  {
    private readonly string engineDirectory;

    public EngineReloadHelper(string engineDirectory)
    {
      this.engineDirectory = engineDirectory;
    }

    public string MovedDirectory { get; private set; }

    public void MoveEngineFiles()
    {
      string directory = Path.GetFullPath(engineDirectory).TrimEnd(Path.DirectorySeparatorChar);
      MovedDirectory = directory + "." + DateTime.Now.ToString("yyyyMMddHHmmssfff");
      Directory.CreateDirectory(MovedDirectory);
      foreach (string file in Directory.GetFiles(directory))
        File.Move(file, Path.Combine(MovedDirectory, Path.GetFileName(file)));
    }

    /// <summary>
    /// The moved directory stays: the engine now runs from it.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
