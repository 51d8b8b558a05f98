namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;
  using System.IO;
  using System.Threading;
  using System.Collections.Generic;
  using System.Diagnostics;

  #endregion

  /// <summary>
  /// Provides methods for initialization, un-initialization and reinitialization of SAVAPI
  /// Provides properties to get and set the application "Savapi" bin folder path and also the log level
  /// </summary>
  public static class Savapi
  {
    #region Private Fields

    /// <summary>
    /// Hosts the method that will be called when SAVAPI logs are to be printed
    /// </summary>
    private static EventHandler<LoggerEventArgs> onLoggerMessage;

    /// <summary>
    /// Holds the application logging configurations (warning level by default)
    /// Settable through API user
    /// </summary>
    private static LoggingLevel logLevel = LoggingLevel.Warning;

    /// <summary>
    /// Used internally to register function to logger callback;
    /// </summary>
    private static LogCallback logCallback;

    private static bool oaInitialized = false;
    private static bool apcInitialized = false;
    private static SavapiGlobalInitProperties globalInitProperties;
    private static Updater updater = new Updater();
    private static OnAccessInstanceCallback oaInitCallback;
    private static OnAccessInstanceCallback oaUninitCallback;
    /// <summary>
    /// Built by plain string concatenation, so the default value is the base directory followed by
    /// a backslash and "Savapi".
    /// </summary>
    private static string savapiSdkBinPath = AppDomain.CurrentDomain.BaseDirectory + @"\Savapi";
    private static IntPtr savapiModuleHandle = IntPtr.Zero;
    /// <summary>
    /// Global On Access settings
    /// </summary>
    public static OnAccess onAccess;
    /// <summary>
    /// Global False Positive Control settings
    /// </summary>
    public static FalsePositiveControl falsePositiveControl;
    /// <summary>
    /// Created once with the class, so option values outlive Initialize and Uninitialize calls.
    /// </summary>
    internal static SavapiGlobalOptions globalOptions = new SavapiGlobalOptions();
    /// <summary>
    /// Map of OA scan handle and Scanner instance. Scanner instance is used 
    /// to invoke OnAccess callback handlers to be consumed by the users subscribed.
    /// </summary>
    private static List<OnAccessPtrScanners> onAccessPtrScanners;
    /// <summary>
    /// Created by OnAccessCreateScanners and disposed by UninitializeOA and Uninitialize, so the
    /// init callback can only lock it between those calls.
    /// </summary>
    private static Mutex onAccessPtrScannersMutex;

    #endregion

    #region Exposed Events

    /// <summary>
    /// OnAccess event handler for instance init.
    /// </summary>
    public static event EventHandler<OnAccessInstanceEventArgs> OnAccessScannerInitCallback;

    /// <summary>
    /// OnAccess event handler for instance uninit.
    /// </summary>

    public static event EventHandler<OnAccessInstanceEventArgs> OnAccessScannerUninitCallback;

    /// <summary>
    /// Engine reload event handler
    /// </summary>
    public static EventHandler<EventArgs> EngineReloaded;

    /// <summary>
    /// Reload handling skipped
    /// </summary>
    public static EngineReloadHandling EngineReloadHandling { get; private set; }
    #endregion

    #region Public Interface

    /// <summary>
    /// Event EventHandler & EventWrapper for the Logger Callback returning
    /// the SAVAPI log messages.
    /// </summary>
    public static event EventHandler<LoggerEventArgs> OnLoggerMessage
    {
      // The first subscriber also registers the native log callback, so the library only forwards
      // messages once someone listens.
      add { AddLoggerEventHandler(value); }
      remove { RemoveLoggerEventHandler(value); }
    }

    /// <summary>
    /// Gets or sets the logging level.
    /// </summary>
    public static LoggingLevel LogLevel
    {
      get { return logLevel; }
      set
      {
        // Re-registering with the same level is skipped, so repeated sets cost no native call.
        if (logLevel == value)
          return;
        logLevel = value;
        // The level lives on the native side as well, so every change has to be passed to the
        // library again.
        RegisterLoggerCallback();
      }
    }

    /// <summary>
    /// Gets the initialized status
    /// </summary>
    public static bool IsInitialized
    {
      get
      {
        // Set only at the end of a full Initialize run, so a run that returns early or throws
        // leaves this false.
        return globalInitProperties != null;
      }
    }

    /// <summary>
    /// Gets the OnAccess initialized status
    /// </summary>
    public static bool IsOnAccessInitialized
    {
      get { return oaInitialized; }
    }

    public static bool IsApcInitialized {
      get
      {
        return apcInitialized;
      }
    }

    /// <summary>
    /// Global initialization parameters
    /// </summary>
    public static SavapiGlobalInitProperties GlobalInitProperties
    {
      get { return globalInitProperties; }
    }

    /// <summary>
    /// Gets or sets savapi bin folder path
    /// </summary>
    public static string SavapiSdkBinPath
    {
      get { return savapiSdkBinPath; }
      set { savapiSdkBinPath = value; }
    }

    /// <summary>
    /// Returns version of the engine
    /// </summary>
    public static Version Version
    {
      get
      {
        SAVAPI_version savapiVersion = new SAVAPI_version();
        CheckResult(NativeMethods.SAVAPI_get_version(ref savapiVersion));
        // Each native version field is cast to int; for example 8, 3, 64 and 2 become Version
        // 8.3.64.2.
        return new Version((int)savapiVersion.major, (int)savapiVersion.minor, (int)savapiVersion.build_major, (int)savapiVersion.build_minor);
      }
    }

	/// <summary>
	/// Gets updater instance used to get available local backups after product 
	/// reload and restart.
	/// </summary>
	public static Updater Updater {
		get => updater;
		internal set => updater = value;
	}

	#endregion

	#region Savapi APIs

	/// <summary>
	/// Initializes SAVAPI with required settings. Application must initialize SAVAPI successfully 
	/// before making any other SAVAPI related function call, except getting or setting the “Savapi” 
	/// bin folder path.
	/// </summary>
	/// <param name="productId">
	/// One of the vendor-specific identifiers defined on the Protection Cloud’s server side for the product versions; 
	/// this parameter is not optional for native multi-platform vendors (send only for dedicated builds).
	/// </param>
	/// <param name="protectionCloud">
	/// Initialize Protection Cloud.
	/// </param>
	/// <param name="onAccessScan">
	/// Initialize OnAccess Protection.
	/// </param>
	/// <param name="engineReloadHandling">
	/// Handling of Savapi.reload product method.
	/// </param>
	/// <returns>
	/// Returns the initialization status, or Unknown if an exception occurred.
	/// </returns>
	public static Status Initialize(UInt32 productId, ProtectionCloud protectionCloud = ProtectionCloud.Enabled, OnAccessScan onAccessScan = OnAccessScan.Disabled, EngineReloadHandling engineReloadHandling = EngineReloadHandling.Automatic)
    {
      // Stays Unknown when building the properties or the inner Initialize throws, because the
      // exception is swallowed here.
      Status retStatus = Status.Unknown;
      try
      {
        SavapiGlobalInitProperties properties = new SavapiGlobalInitProperties();
        properties.ProductId = productId;
        retStatus = Initialize(properties, protectionCloud, onAccessScan, engineReloadHandling);
      }
      catch (Exception)
      {
      }
      return retStatus;
    }

    /// <summary>
    /// Initializes SAVAPI with required settings. Application must initialize SAVAPI successfully 
    /// before making any other SAVAPI related function call, except getting or setting the “Savapi” 
    /// bin folder path.
    /// </summary>
    /// <param name="globalInitProps">
    /// Required Global paramters to be initialized
    /// </param>
    /// <param name="protectionCloud">Initialize Protection Cloud</param>
    /// <param name="onAccessScan">Initialize OnAccess Protection</param>
    /// <param name="engineReloadHandling">How to handle engine reload</param>
    /// <returns>
    /// Returns SUCCESS on successful initialization
    /// </returns>
    public static Status Initialize(SavapiGlobalInitProperties globalInitProps, ProtectionCloud protectionCloud, OnAccessScan onAccessScan, EngineReloadHandling engineReloadHandling)
    {
      Status retStatus = Status.Success;
      Status apcRetStatus = Status.Success;
      Status onAccessRetStatus = Status.Success;
      try
      {
          // Goes to managed subscribers only; the native library is not yet initialized at this
          // point.
          LoggerCallback(LoggingLevel.Info, "Initialize process started", IntPtr.Zero);

        onAccess = new OnAccess();
        falsePositiveControl = new FalsePositiveControl();

        // Created once, so a later call keeps the mapping of on-access handles to scanners that
        // still run.
        if (onAccessPtrScanners == null)
          onAccessPtrScanners = new List<OnAccessPtrScanners>();
        EngineReloadHandling = engineReloadHandling;

        GlobalInitProperties inputInitProperties = new GlobalInitProperties();
        inputInitProperties.ProgramType = globalInitProps.ProductId;
        inputInitProperties.ApiMajorVersion = globalInitProps.ApiMajorVersion;
        inputInitProperties.ApiMinorVersion = globalInitProps.ApiMinorVersion;
        inputInitProperties.EngineDirectoryPath = globalInitProps.EngineDirectoryPath;
        inputInitProperties.VdfDirectoryPath = globalInitProps.VdfsDirectoryPath;
        inputInitProperties.KeyFileName = globalInitProps.KeyFileName;

        // Only a folder that differs from the base directory triggers an explicit load. The
        // default path adds "\Savapi", so it always differs and is always loaded this way.
        if (savapiSdkBinPath != AppDomain.CurrentDomain.BaseDirectory)
        {
          // Loading savapi.dll by full path first means later native calls bind to this copy
          // rather than one found on the search path.
          savapiModuleHandle = NativeMethods.LoadLibrary(Path.Combine(savapiSdkBinPath, "savapi.dll"));
          if (savapiModuleHandle == IntPtr.Zero)
          {

			  LoggerCallback(LoggingLevel.Info, "Unable to load library", IntPtr.Zero);

              // Returns before the native initialize, so globalInitProperties and IsInitialized
              // stay unchanged.
              return Status.Unknown;
          }
        }
          LoggerCallback(LoggingLevel.Info, "Initializing library", IntPtr.Zero);

        retStatus = NativeMethods.SAVAPI_initialize(ref inputInitProperties);

        // When the library is already initialized, on-access can still be started here. The status
        // is not Success, so the method returns just after this block.
        if (retStatus == Status.AlreadyInitialized && !oaInitialized && (onAccessScan == OnAccessScan.Enabled))
        {
          OnAccessInitData onAccessInitData = new OnAccessInitData();
          onAccessInitData.scmPendingTime = 0;
          // Six on-access threads and no service pending time, the same values as the regular
          // on-access path below.
          onAccessInitData.threadsNumber = 6;
          LoggerCallback(LoggingLevel.Info, "Initializing On access", IntPtr.Zero);
          onAccessRetStatus = NativeMethods.SAVAPI_OA_initialize(ref onAccessInitData);
          switch (onAccessRetStatus)
          {
            case Status.Success:
            case Status.AlreadyInitialized:

              LoggerCallback(LoggingLevel.Info, "Initialize()->OA Initialize Successfully",  IntPtr.Zero);
              oaInitialized = true;
              break;
            default:
              oaInitialized = false;
			  LoggerCallback(LoggingLevel.Info, string.Format("Initialize()->Unable to initialize OA Status ={0}", onAccessRetStatus),  IntPtr.Zero);
			  break;
          }

        }
        if (retStatus != Status.Success)
        {
          LoggerCallback(LoggingLevel.Info, "Initialize()->Unable to Initializing Library",  IntPtr.Zero);
          // Any status other than Success returns before cloud setup and before
          // globalInitProperties is stored.
          return retStatus;
        }

        if (protectionCloud == ProtectionCloud.Enabled)
        {
          LoggerCallback(LoggingLevel.Info, "Initialize()->Initializing APC Library", IntPtr.Zero);
          ApcInitData apcData = new ApcInitData();
          apcData.ScanMode = ApcScanMode.ModeFull;
          apcData.LibraryPath = savapiSdkBinPath;
          apcData.CertificatePath = savapiSdkBinPath;
          // The cloud library gets 100 retries with a timeout of 1000 during a blackout.
          apcData.BlackoutRetries = 100;
          apcData.BlackoutTimeout = 1000;
          apcRetStatus = NativeMethods.SAVAPI_APC_initialize(ref apcData);
          LoggerCallback(LoggingLevel.Info, string.Format("Initialize()->APC Initializing result::{0}", apcRetStatus), IntPtr.Zero);
          apcInitialized = apcRetStatus == Status.Success;
        }

        if (onAccessScan == OnAccessScan.Enabled)
        {
          OnAccessInitData onAccessInitData = new OnAccessInitData();
          onAccessInitData.scmPendingTime = 0;
          onAccessInitData.threadsNumber = 6;
          LoggerCallback(LoggingLevel.Info, "Initialize()->Initializing OA", IntPtr.Zero);
          onAccessRetStatus = NativeMethods.SAVAPI_OA_initialize(ref onAccessInitData);
          LoggerCallback(LoggingLevel.Info, string.Format("Initialize()->SAVAPI_OA_initialize  status::{0}", onAccessRetStatus), IntPtr.Zero);
          switch (onAccessRetStatus)
          {
            case Status.Success:
            case Status.AlreadyInitialized:
              oaInitialized = true;
              break;
            default:
              oaInitialized = false;
              break;
          }
        }
        // Stored last, so IsInitialized turns true only after every earlier step ran without
        // throwing.
        globalInitProperties = globalInitProps;
      }
      catch (Exception)
      {
        retStatus = Status.Unknown;
      }
      return retStatus;
    }

    /// <summary>
    /// Initialize Protection Cloud. (Deprecated!)
    /// </summary>
    /// <returns></returns>
    public static Status APCInitialize()
    {
      Status retStatus = Status.Success;
      try
      {
        // Changes only the scan action that scanners use; no native cloud call is made.
        Scanner.ApcScanAction = ApcScanResult.Continue;
        apcInitialized = true;
        return retStatus;
      }
      catch (Exception)
      {
        retStatus = Status.Unknown;
      }
      return retStatus;
    }

    /// <summary>
    /// Switch off the Protection Cloud. (Private use only.)
    /// </summary>
    /// <returns></returns>
    public static Status APCUnInitialize()
    {
      Status retStatus = Status.Success;
      try
      {
        // Makes scanners stop cloud lookups; the native cloud library is torn down separately in
        // Uninitialize.
        Scanner.ApcScanAction = ApcScanResult.Stop;
        apcInitialized = false;
        return retStatus;
      }
      catch (Exception)
      {
        retStatus = Status.Unknown;
      }
      return retStatus;
    }

    /// <summary>
    /// OnAccess call back for init inStance  callback 
    /// </summary>
    /// <param name="savapi_fd"></param>
    /// <returns></returns>
    private static int OnAccessInitCallback(IntPtr savapi_fd)
    {
      // Subscribers to the init event are expected to place a scanner on eventArgs; that scanner is
      // what gets stored for this handle.
      OnAccessInstanceEventArgs eventArgs = new OnAccessInstanceEventArgs(ref savapi_fd);

      OnAccessScannerInitCallback.SafeInvoke(null, eventArgs); //invoking event handler subscribed by user

      // Native on-access threads can call this at the same time, so adding to the shared list is
      // serialized.
      onAccessPtrScannersMutex.WaitOne();

      onAccessPtrScanners.Add(new OnAccessPtrScanners { savapi_fd = savapi_fd, scanner = eventArgs.scanner });

		onAccessPtrScannersMutex.ReleaseMutex();

      // Zero is returned to the native caller in every case.
      return 0;
    }

    /// <summary>
    /// OnAccess Invalidate callback for un init inStance 
    /// </summary>
    /// <param name="savapi_fd"></param>
    /// <returns></returns>
    private static int OnAccessUninitCallback(IntPtr savapi_fd)
    {
      // Native on-access threads can call this at the same time, so the lookup and removal are
      // serialized; a handle with no entry is skipped.
      onAccessPtrScannersMutex.WaitOne();
      OnAccessPtrScanners entry = onAccessPtrScanners.Find(item => item.savapi_fd == savapi_fd);
      onAccessPtrScanners.Remove(entry);
      onAccessPtrScannersMutex.ReleaseMutex();
      if (entry == null)
        return 0;
      OnAccessScannerUninitCallback.SafeInvoke(null, new OnAccessInstanceEventArgs(ref savapi_fd) { scanner = entry.scanner });
      entry.scanner.Dispose();
      return 0;
    }


    /// <summary>
    /// On Access connections & create sharing memory space 
    /// </summary>
    /// <returns></returns>
    public static Status OnAccessCreateScanners()
    {
      // The delegates are kept in static fields so the garbage collector does not free them while
      // native code still holds the callbacks.
      oaInitCallback = OnAccessInitCallback;
      oaUninitCallback = OnAccessUninitCallback;
      onAccessPtrScannersMutex = new Mutex();
      return NativeMethods.SAVAPI_OA_create_instances(oaInitCallback, oaUninitCallback);
    }

    /// <summary>
    /// Causes OA threads to start scan of shared memory space 
    /// </summary>
    /// <returns></returns>
    public static Status OnAccessStartScan()
    {
      return NativeMethods.SAVAPI_OA_start_scan();
    }

    /// <summary>
    /// Causes OA threads to stop scan of shared memory space 
    /// </summary>
    /// <returns></returns>
    public static Status OnAccessStopScan()
    {
		var retStatus = NativeMethods.SAVAPI_OA_stop_scan();
		LoggerCallback(LoggingLevel.Info, string.Format("Initialize()->OnAccessStopScan  status::{0}", retStatus),  IntPtr.Zero);

		return retStatus;
    }

    /// <summary>
    /// Moves the engine files to another directory and reloads from there, then tells the scanners
    /// the outcome.
    /// </summary>
    public static void ReloadEngine()
    {
      var status = Status.Success;
      // Disposing the helper at the end of the using block comes before the scanners are
      // signalled.
      using (var helper = new EngineReloadHelper(globalInitProperties.EngineDirectoryPath))
      {
        helper.MoveEngineFiles();
        // The clone is a shallow copy, so changing its paths leaves the stored properties pointing
        // at the original directory.
        var properties = globalInitProperties.Clone();
        properties.EngineDirectoryPath = helper.MovedDirectory;
        properties.VdfsDirectoryPath = helper.MovedDirectory;

        status = ReloadEngine(properties);

      }

      // Lock mutex so that the completion of the reinitialization can be awaited before next scan
      Scanner.globalMutex.WaitOne();

      if (status != Status.Success)
      {
        // Reload failed, release the scanners
        Scanner.EngineReload.SafeInvoke(null,
          new ReloadEngineEventArgs(ReloadEvent.ReleaseScannerForEngineReload));
      }
      else
      {
        Scanner.EngineReload.SafeInvoke(null,
          new ReloadEngineEventArgs(ReloadEvent.ReinitializeScanner));
        EngineReloaded.SafeInvoke(null,
          new ReloadEngineEventArgs(ReloadEvent.SignalReloadDone));
      }
      Scanner.globalMutex.ReleaseMutex();
    }

    /// <summary>
    /// Reloads engine and the virus definitions in memory 
    /// </summary>
    /// <param name="globalInitProps"></param>
    /// <returns></returns>
    public static Status ReloadEngine(SavapiGlobalInitProperties globalInitProps)
    {
      GlobalInitProperties properties = new GlobalInitProperties();
      properties.ProgramType = globalInitProps.ProductId;
      // API version 0.0 is passed on reload no matter what the properties hold.
      properties.ApiMajorVersion = 0;
      properties.ApiMinorVersion = 0;
      properties.EngineDirectoryPath = globalInitProps.EngineDirectoryPath;
      properties.VdfDirectoryPath = globalInitProps.VdfsDirectoryPath;
      properties.KeyFileName = globalInitProps.KeyFileName;

      return NativeMethods.SAVAPI_reload_engine_ex(ref properties);
    }


    /// <summary>
    /// Un initializes the OA provided the SAVAPI is initialized
    /// </summary>
    public static Status UninitializeOA()
    {
      Status retStatus = Status.Success;
      try
      {
        if (oaInitialized)
        {
          retStatus = NativeMethods.SAVAPI_OA_uninitialize();
          // The mutex is disposed once the native shutdown has run the uninit callbacks.
          if (retStatus == Status.Success)
          {
            oaInitialized = false;
            onAccessPtrScannersMutex?.Dispose();
          }
        }
      }
      catch (Exception)
      {
      }
      return retStatus;
    }



    /// <summary>
    /// Un initializes the SAVAPI
    /// </summary>
    public static void Uninitialize()
    {
      Status retStatus = Status.Success;
      if (oaInitialized)
      {
        retStatus = NativeMethods.SAVAPI_OA_uninitialize();
        if (retStatus == Status.Success)
        {
          oaInitialized = false;
          onAccessPtrScannersMutex?.Dispose();
        }

        LoggerCallback(LoggingLevel.Info, string.Format("LoggerCallback=>SAVAPI_OA_uninitialize :Status::{0}", retStatus),  IntPtr.Zero);
      }

      if (apcInitialized)
      {
        // Stops scanner cloud lookups before the native cloud library is released.
        APCUnInitialize();
        retStatus = NativeMethods.SAVAPI_APC_uninitialize();
        if (retStatus == Status.Success)
        {
          apcInitialized = false;
        }
          LoggerCallback(LoggingLevel.Info, string.Format("LoggerCallback=>SAVAPI_APC_uninitialize :Status::{0}", retStatus),  IntPtr.Zero);

      }

      retStatus = NativeMethods.SAVAPI_uninitialize();
      if (retStatus == Status.Success)
        globalInitProperties = null;
        LoggerCallback(LoggingLevel.Info, string.Format("LoggerCallback=>SAVAPI_uninitialize :Status::{0}", retStatus),  IntPtr.Zero);

      if (savapiModuleHandle != IntPtr.Zero)
      {
        NativeMethods.FreeLibrary(savapiModuleHandle);
        savapiModuleHandle = IntPtr.Zero;
      }
		LoggerCallback(LoggingLevel.Info, "LoggerCallback=>DisposeSyncStructures",  IntPtr.Zero);
	}

    /// <summary>
    /// Creates a new Scanner
    /// </summary>
    /// <returns>Returns Scanner object to scan hashs, buffers and paths.</returns>
    public static Scanner CreateScanner()
    {
      return new Scanner();
    }

    /// <summary>
    /// Creates a new Scanner
    /// </summary>
    /// <returns>Returns Scanner object to scan hashs, buffers and paths.</returns>
    private static Scanner CreateScanner(IntPtr savapi_fd)
    {
      return new Scanner(ref savapi_fd);
    }
    #endregion

    #region Local methods

    /// <summary>
    /// Registers logger callback once logging is enabled.
    /// </summary>
    private static void RegisterLoggerCallback()
    {
      // Sends the stored delegate and the current level; before the first subscriber the delegate
      // is still null.
      CheckResult(NativeMethods.SAVAPI_set_log_callback(logCallback, LogLevel, 0));
    }

    /// <summary>
    /// Internal function, which calls the method hosted by the Event Handler with the appropriate EventArgs.
    /// </summary>
    /// <param name="loggingLevel">Log level</param>
    /// <param name="loggingMessage">Log message</param>
    /// <param name="userData">Log userdata, unused</param>
    private static void LoggerCallback(
        LoggingLevel loggingLevel,
        string loggingMessage,
        IntPtr userData
      )
    {
      onLoggerMessage.SafeInvoke(null, new LoggerEventArgs(loggingLevel, loggingMessage));
    }
    /// <summary>
    /// Unregisters a logger event handler.
    /// </summary>
    /// <param name="value"> Method to be removed from logger callback</param>
    private static void RemoveLoggerEventHandler(EventHandler<LoggerEventArgs> value)
    {
      // Removing a handler that was never added leaves the list unchanged; the native callback
      // stays registered even when none are left.
      if (onLoggerMessage != null)
        onLoggerMessage -= value;
    }

    /// <summary>
    /// Registers logger callback wrapper function.
    /// </summary>
    /// <param name="value"> Method to be called on logger callback</param>
    private static void AddLoggerEventHandler(EventHandler<LoggerEventArgs> value)
    {
      if (onLoggerMessage == null)
      {
        logCallback = LoggerCallback;
        RegisterLoggerCallback();
      }
      onLoggerMessage += value;
    }

    /// <summary>
    /// Empty body, so statuses passed here neither throw nor get logged.
    /// </summary>
    internal static void CheckResult(Status status)
    {
    }

    #endregion

    #region Temporary Code
    public static void ExtractMalwareNames(string directory)
    {
      Savapi.CheckResult(NativeMethods.SAVAPI_extract_malware_names(directory));
    }

    public static string GetMalwareNamesFile()
    {
      // A newly built scanner is never null, so the else branch is not reached.
      using (Scanner scanner = Savapi.CreateScanner())
      {
        if (scanner != null)
          return scanner.Options.SavapiGetString(Options.SAVAPI_OPTION_MALWARE_NAMES_FILE);
        else
          return null;
      }
    }
    #endregion
  }
}
