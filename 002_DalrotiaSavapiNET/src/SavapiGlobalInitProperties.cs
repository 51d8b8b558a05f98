/*
 * Holds the settings that Savapi.Initialize copies into the native init structure, and that
 * ReloadEngine clones with swapped directories. Every path defaults from Savapi.SavapiSdkBinPath.
 */
namespace Dalrotia.SavapiNET
{
  #region Using directives

  using System;
  using System.IO;

    #endregion

    public class SavapiGlobalInitProperties
    {
        #region Private fields
        /// <summary>
        /// Savapi.Initialize passes these version fields to the native call, while
        /// ReloadEngine(SavapiGlobalInitProperties) sends 0 for both instead.
        /// </summary>
        private UInt32 apiMajorVersion = 5;
        private UInt32 apiMinorVersion = 3;
        /// <summary>
        /// These defaults read SavapiSdkBinPath when the object is constructed, so that path must
        /// be set beforehand; later changes don't reach existing instances.
        /// </summary>
        private string engineDirectoryPath = Savapi.SavapiSdkBinPath;
        private string vdfsDirectoryPath = Savapi.SavapiSdkBinPath;
        private string avDllDirectoryPath = Savapi.SavapiSdkBinPath;

        private string keyFile = Path.Combine(Savapi.SavapiSdkBinPath, "HBEDV.KEY");

        #endregion

        #region Public Interface

        /// <summary>
        /// Product id
        /// </summary>
        public UInt32 ProductId
        {
            // Savapi.Initialize copies this into ProgramType, and it stays 0 unless set.
            get;set;
        }

        /// <summary>
        /// Path of 'hbedv.key' license file
        /// </summary>
        public string KeyFileName
        {
            get
            {
                return keyFile;
            }
            set
            {
                keyFile = value;
            }
        }

        public UInt32 ApiMajorVersion
        {
            get
            {
                return apiMajorVersion;
            }
            set
            {
                apiMajorVersion = value;
            }
        }

        public UInt32 ApiMinorVersion
        {
            get
            {
                return apiMinorVersion;
            }
            set
            {
                apiMinorVersion = value;
            }
        }

        /// <summary>
        ///  Engine directory path.     
        /// </summary>
        public string EngineDirectoryPath
        {
            get
            {
                return engineDirectoryPath;
            }
            set
            {
                engineDirectoryPath = value;
            }
        }

        /// <summary>
        /// VDF's Directory Path
        /// </summary>
        public string VdfsDirectoryPath
        {
            get
            {
                return vdfsDirectoryPath;
            }
            set
            {
                vdfsDirectoryPath = value;
            }
        }


        /// <summary>
        /// AV DLL's directory Path
        /// </summary>
        public string AvDllDirectoryPath
        {
            get
            {
                return avDllDirectoryPath;
            }
            set
            {
                avDllDirectoryPath = value;
            }
        }

        /// <summary>
        /// Shallow copy is enough because every field is a UInt32 or an immutable string.
        /// ReloadEngine can repoint the copy's directories without changing the stored originals.
        /// </summary>
        public SavapiGlobalInitProperties Clone()
        {
            return (SavapiGlobalInitProperties)base.MemberwiseClone();
        }

        #endregion
    }
}
