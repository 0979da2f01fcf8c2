using System;
using System.IO;
using Microsoft.Win32;

namespace Brimeto.MGISSDK.Tests
{
    /// <summary>
    /// Points the registry at the database shipped with the geodetic components stand-in (UTM
    /// zone "33 North", site "Vienna" on it) and puts the previous value back afterwards.
    /// </summary>
    public sealed class CoordinateSystemDatabaseFixture : IDisposable
    {
        internal const string ShareKey = @"Software\Brimeto\Share";
        internal const string DatabaseValue = "CurrentGeoDBFile";
        private readonly object _previous;

        public CoordinateSystemDatabaseFixture()
        {
            DatabaseFile = Path.Combine(Path.GetDirectoryName(new Uri(typeof(CoordinateSystemDatabaseFixture).Assembly.CodeBase).LocalPath), "CoordinateSystemDatabase.txt");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ShareKey))
            {
                _previous = key.GetValue(DatabaseValue);
                key.SetValue(DatabaseValue, DatabaseFile);
            }
        }

        public string DatabaseFile { get; }

        public void Dispose()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ShareKey))
            {
                if (_previous != null)
                    key.SetValue(DatabaseValue, _previous);
                else
                    key.DeleteValue(DatabaseValue, false);
            }
        }
    }
}
