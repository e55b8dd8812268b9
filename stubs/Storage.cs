// Stand-in for the Xbox 360 Storage (StorageDevice, StorageContainer) that MonoGame lacks: a small working
// replacement over a folder on this machine. The device's root is the environment variable GRAVITY_STORAGE_DIR
// (default, also when empty: <LocalApplicationData>/Gravity/Storage); a container is a sub-folder named after the
// title, created on open. Callers do Path.Combine(container.Path, file) and then use System.IO.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>The storage device: a folder on this machine (see Guide.BeginShowStorageDeviceSelector).</summary>
    public sealed class StorageDevice
    {
        private const string ROOT_SETTING = "GRAVITY_STORAGE_DIR";

        private readonly string m_szRootPath;

        internal StorageDevice()
        {
            string szRoot = Environment.GetEnvironmentVariable(ROOT_SETTING);
            if (string.IsNullOrWhiteSpace(szRoot))
            {
                szRoot = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Gravity", "Storage");
            }
            m_szRootPath = System.IO.Path.GetFullPath(szRoot);
            try
            {
                Directory.CreateDirectory(m_szRootPath);
            }
            catch (Exception)
            {
                // The folder cannot be made: the device reports itself not connected.
            }
        }

        /// <summary>True while the device's folder exists.</summary>
        public bool IsConnected
        {
            get { return Directory.Exists(m_szRootPath); }
        }

        /// <summary>Opens (creating it if needed) the sub-folder named after the title.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            if (string.IsNullOrEmpty(titleName))
            {
                throw new ArgumentNullException("titleName");
            }
            foreach (char cInvalid in System.IO.Path.GetInvalidFileNameChars())
            {
                titleName = titleName.Replace(cInvalid, '_');
            }
            string szPath = System.IO.Path.Combine(m_szRootPath, titleName);
            Directory.CreateDirectory(szPath);
            return new StorageContainer(szPath);
        }
    }

    /// <summary>An open container: a folder the caller reads and writes with System.IO.</summary>
    public sealed class StorageContainer : IDisposable
    {
        private readonly string m_szPath;
        private bool m_bIsDisposed = false;

        internal StorageContainer(string szPath)
        {
            m_szPath = szPath;
        }

        /// <summary>The full path of the container's folder.</summary>
        public string Path
        {
            get { return m_szPath; }
        }

        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }

        /// <summary>Closes the container (the files are already on disk).</summary>
        public void Dispose()
        {
            m_bIsDisposed = true;
        }
    }
}
