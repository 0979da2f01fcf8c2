using System;
using System.IO;

namespace GNSSServerProxy
{
    /// <summary>
    /// Appends time-stamped lines to one file. Several threads log at once, so each write takes
    /// the lock; the file is opened shared so another process can read it meanwhile.
    /// </summary>
    public class FileLogger : ILogger
    {
        private readonly object _access = new object();
        private StreamWriter _writer;

        public FileLogger(string path)
        {
            EnableLogging = true;
            _writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
            _writer.AutoFlush = true;
        }

        public bool EnableLogging { get; set; }

        public void LogDebug(string msg)
        {
            Write("DEBUG", msg);
        }

        public void LogError(string msg)
        {
            Write("ERROR", msg);
        }

        public void LogFatal(Exception ex)
        {
            Write("FATAL", ex == null ? null : ex.ToString());
        }

        public void Dispose()
        {
            lock (_access)
            {
                if (_writer != null)
                    _writer.Dispose();
                _writer = null;
            }
        }

        private void Write(string level, string msg)
        {
            if (!EnableLogging)
                return;

            lock (_access)
            {
                if (_writer != null)
                    _writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, msg);
            }
        }
    }
}
