/*
 * Points the BRARAFEN_DATA_DIR environment variable at a new temporary folder for the object's
 * lifetime; Use can repoint it, and Dispose restores the earlier value.
 */
using System;
using System.IO;

namespace BraraFen.Tests.Common
{
    /// <summary>
    /// Points the device data folder (BRARAFEN_DATA_DIR) at a fresh temporary folder for one test.
    /// </summary>
    public class DataFolder : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the value before
        /// Use overwrites it.
        /// </summary>
        private readonly string _previous = Environment.GetEnvironmentVariable("BRARAFEN_DATA_DIR");

        public DataFolder()
        {
            Use(Path.Combine(Path.GetTempPath(), "brarafen-test-" + Guid.NewGuid().ToString("N")));
        }

        public string Folder { get; private set; }

        public void Use(string path)
        {
            Folder = path;
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("BRARAFEN_DATA_DIR", path);
        }

        public void Dispose()
        {
            // A null previous value removes the variable again.
            Environment.SetEnvironmentVariable("BRARAFEN_DATA_DIR", _previous);
        }
    }
}
