/*
 * Declares the platform-invoke surface of the engine: the callback delegates the engine calls back
 * into, the sequential structs passed by reference, and the cdecl entry points of savapi.dll, each
 * of which returns a Status. LoadLibrary and FreeLibrary from the Windows loader sit beside them.
 * Field order and field types in the structs must match the native layout exactly, because they
 * are marshalled field by field in declaration order.
 */
namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;
  using System.Runtime.InteropServices;
  using System.Text;

  #endregion

  /// <summary>
  /// The engine calls this with a level, a UTF-16 message and the user data. The delegate instance
  /// must stay referenced for as long as it is registered, or the garbage collector can free the
  /// thunk that the engine still calls.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
  internal delegate void LogCallback(LoggingLevel loggingLevel, string loggingMessage, IntPtr userData);

  /// <summary>
  /// Receives one on-access instance handle, and the int it returns goes back to the engine. As
  /// with LogCallback, any instance passed to native code must stay referenced while the engine may
  /// call it.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  internal delegate int OnAccessInstanceCallback(IntPtr savapi_fd);

  /// <summary>
  /// Each string field marshals as a pointer to a UTF-16 copy, and that copy is valid only during
  /// the call the struct is passed to.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal struct GlobalInitProperties
  {
    public UInt32 ProgramType;
    public UInt32 ApiMajorVersion;
    public UInt32 ApiMinorVersion;
    public string EngineDirectoryPath;
    public string VdfDirectoryPath;
    public string KeyFileName;
  }

  /// <summary>
  /// Four 32-bit unsigned parts, filled in by SAVAPI_get_version through the ref parameter.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  internal struct SAVAPI_version
  {
    public UInt32 major;
    public UInt32 minor;
    public UInt32 build_major;
    public UInt32 build_minor;
  }

  [StructLayout(LayoutKind.Sequential)]
  internal struct OnAccessInitData
  {
    public UInt32 scmPendingTime;
    public UInt32 threadsNumber;
  }

  /// <summary>
  /// ScanMode is an enum, so it marshals as a 32-bit integer. The two strings marshal as UTF-16
  /// pointers.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  internal struct ApcInitData
  {
    public ApcScanMode ScanMode;
    public string LibraryPath;
    public string CertificatePath;
    public UInt32 BlackoutRetries;
    public UInt32 BlackoutTimeout;
  }

  /// <summary>
  /// Calls into the native engine (savapi.dll) and the Windows loader.
  /// </summary>
  internal static class NativeMethods
  {
    /// <summary>
    /// A single constant, so every engine import names the same library; the loader resolves it on
    /// the first call that needs it.
    /// </summary>
    private const string SavapiDll = "savapi.dll";

    /// <summary>
    /// SetLastError lets a caller read the failure code with Marshal.GetLastWin32Error when
    /// IntPtr.Zero comes back.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    internal static extern IntPtr LoadLibrary(string fileName);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool FreeLibrary(IntPtr module);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_initialize(ref GlobalInitProperties properties);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_uninitialize();

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_reload_engine_ex(ref GlobalInitProperties properties);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_get_version(ref SAVAPI_version version);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_set_log_callback(LogCallback callback, LoggingLevel level, UInt32 userData);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_APC_initialize(ref ApcInitData data);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_APC_uninitialize();

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_OA_initialize(ref OnAccessInitData data);

    /// <summary>
    /// Takes one callback for instance creation and one for teardown, and both must stay referenced
    /// while the engine can call them.
    /// </summary>
    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_OA_create_instances(OnAccessInstanceCallback initCallback, OnAccessInstanceCallback uninitCallback);

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_OA_start_scan();

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_OA_stop_scan();

    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_OA_uninitialize();

    /// <summary>
    /// The directory path is marshalled as UTF-16.
    /// </summary>
    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    internal static extern Status SAVAPI_extract_malware_names(string directory);

    /// <summary>
    /// The handle is passed by reference so the engine can write the new instance into the caller's
    /// variable.
    /// </summary>
    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_create_instance(ref IntPtr instance);

    /// <summary>
    /// Also by reference, so the engine can update the caller's handle when it releases the
    /// instance.
    /// </summary>
    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl)]
    internal static extern Status SAVAPI_release_instance(ref IntPtr instance);

    /// <summary>
    /// Copies a string option into value, whose capacity goes in size; size comes back as the
    /// length the value needs.
    /// </summary>
    [DllImport(SavapiDll, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
    internal static extern Status SAVAPI_get(IntPtr instance, UInt32 option, StringBuilder value, ref UInt32 size);
  }
}
