/*
 * Writes leveled log lines to a text file and to the console, and renames the file into numbered
 * backups once it reaches a size limit. The public ILog overloads turn their arguments into a
 * string. The private per-level overloads then check the level flag and the copy flag, lock the
 * instance and call AppendLog, which formats the line, appends it and runs RollFile. Level flags,
 * the file path and the rolling limits start from constructor arguments and defaults, and the XML
 * configuration readers can overwrite them. CopyLogs shares the same lock and suspends writes
 * while it duplicates the live file and its first backup.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Every instance keeps its own flags and path, and the instance itself is the lock object for
    /// writes, rolls and copies.
    /// </summary>
    public class FileLogger : Brimeto.MGISSDK.Utilities.ILog
    {
        /// <summary>
        /// Names accepted for the rollingStyle setting, matched case-insensitively by Enum.Parse.
        /// Only Size keeps output enabled after ReadConfiguration, and RollFile rolls by size
        /// whatever this holds.
        /// </summary>
        private enum RollingStyles
        {
            Once,
            Size,
            Date,
            Composite
        }

        /// <summary>
        /// Distinct powers of two so they combine with |; for example InfoEnabled | ErrorEnabled is
        /// 6 and turns on exactly those two levels in the constructor.
        /// </summary>
        [Flags]
        public enum OutputOptions
        {
            None = 0,
            DebugEnabled = 1,
            InfoEnabled = 2,
            ErrorEnabled = 4,
            FatalEnabled = 8,
            WarnEnabled = 16
        }

        /// <summary>
        /// True only while CopyLogs runs. Level methods test it before taking the lock, so entries
        /// logged during a copy are dropped rather than queued.
        /// </summary>
        private bool _isDisabled;

        private string ConfigFileName
        {
            get;
            set;
        }

        private string LogFileName
        {
            get;
            set;
        }

        private RollingStyles RollingStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Number of numbered backups RollFile keeps; with 5 the files are name.1 (newest) through
        /// name.5 (oldest).
        /// </summary>
        public int MaxSizeRollBackups
        {
            get;
            set;
        }

        /// <summary>
        /// Byte length compared against the live file after each write; reaching it triggers a
        /// roll.
        /// </summary>
        public int MaxFileSize
        {
            get;
            set;
        }

        /// <summary>
        /// Each level flag is read from its own bit of outputOptions; the default None leaves every
        /// level off, so nothing is written until a flag is set or configuration enables one. The
        /// folder is created here because opening with FileMode.Append creates a missing file but
        /// not a missing folder.
        /// </summary>
        public FileLogger(string logFileName, OutputOptions outputOptions = OutputOptions.None)
        {
            LogFileName = logFileName;

            IsDebugEnabled = ((outputOptions & OutputOptions.DebugEnabled) != 0);
            IsInfoEnabled = ((outputOptions & OutputOptions.InfoEnabled) != 0);
            IsErrorEnabled = ((outputOptions & OutputOptions.ErrorEnabled) != 0);
            IsFatalEnabled = ((outputOptions & OutputOptions.FatalEnabled) != 0);
            IsWarnEnabled = ((outputOptions & OutputOptions.WarnEnabled) != 0);

            RollingStyle = RollingStyles.Size;
            MaxSizeRollBackups = 5; 
            MaxFileSize = 1048576; // 1 MB
            
            string directoryName = Path.GetDirectoryName(logFileName);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        /// <summary>
        /// Copies the live log and its first backup beside them under a new name, built by
        /// replacing the file name inside the full path: with /logs/app.log and copy.log the
        /// results are /logs/copy.log and /logs/copy.log.1. An out value stays null when its source
        /// file does not exist. The flag is cleared in finally even if a copy throws.
        /// </summary>
        public void CopyLogs(string destFileNameNoDirectory, out string copyFileName, out string copyFileName1)
        {
            _isDisabled = true;

            try
            {
                // Shares the lock with the level methods, so a write or roll already in progress
                // finishes first and no roll can rename the files mid-copy.
                lock (this)
                {
                    copyFileName = null;
                    copyFileName1 = null;

                    string simpleName = Path.GetFileName(LogFileName);

                    if (File.Exists(LogFileName))
                    {
                        copyFileName = LogFileName.Replace(simpleName, destFileNameNoDirectory);
                        // File.Copy without overwrite fails when the target exists, so any earlier
                        // copy is removed first.
                        File.Delete(copyFileName);
                        File.Copy(LogFileName, copyFileName);
                    }

                    string fileName1 = LogFileName + ".1";

                    if (File.Exists(fileName1))
                    {
                        copyFileName1 = fileName1.Replace(simpleName, destFileNameNoDirectory);
                        File.Delete(copyFileName1);
                        File.Copy(fileName1, copyFileName1);
                    }
                }
            }
            finally
            {
                _isDisabled = false;
            }
        }

        #region ILogger implementation

        /// <summary>
        /// Level flags are independent: turning on Debug here does not turn on the others. Only
        /// SetLoggingOptions enables a level together with the more severe ones.
        /// </summary>
        public bool IsDebugEnabled
        {
            get;
            set;
        }

        public bool IsErrorEnabled
        {
            get;
            set;
        }

        public bool IsFatalEnabled
        {
            get;
            set;
        }

        public bool IsInfoEnabled
        {
            get;
            set;
        }

        public bool IsWarnEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// ToString yields a string, which binds to the more specific private string overload
        /// instead of calling this one again; a null message throws NullReferenceException.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            Debug(message.ToString(), exception);
        }

        public void Debug(object message)
        {
            Debug(message.ToString());
        }

        /// <summary>
        /// The text is built with string.Format before the private overload checks the level, so a
        /// malformed format string throws FormatException even when Debug output is off.
        /// </summary>
        public void DebugFormat(string format, object arg0)
        {
            Debug(string.Format(format, arg0));
        }

        public void DebugFormat(string format, params object[] args)
        {
            Debug(string.Format(format, args));
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            Debug(string.Format(provider, format, args));
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            Debug(string.Format(format, arg0, arg1));
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            Debug(string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Same routing as the Debug overloads, ending in the private Error methods that are gated
        /// by IsErrorEnabled.
        /// </summary>
        public void Error(object message, Exception exception)
        {
            Error(message.ToString(), exception);
        }

        public void Error(object message)
        {
            Error(message.ToString());
        }

        public void ErrorFormat(string format, object arg0)
        {
            Error(string.Format(format, arg0));
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            Error(string.Format(provider, format, args));
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            Error(string.Format(format, arg0, arg1));
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            Error(string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Same routing as the Debug overloads, ending in the private Fatal methods that are gated
        /// by IsFatalEnabled.
        /// </summary>
        public void Fatal(object message, Exception exception)
        {
            Fatal(message.ToString(), exception);
        }

        public void Fatal(object message)
        {
            Fatal(message.ToString());
        }

        public void FatalFormat(string format, object arg0)
        {
            Fatal(string.Format(format, arg0));
        }

        public void FatalFormat(string format, params object[] args)
        {
            Fatal(string.Format(format, args));
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            Fatal(string.Format(provider, format, args));
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            Fatal(string.Format(format, arg0, arg1));
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            Fatal(string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Same routing as the Debug overloads, ending in the private Info methods that are gated
        /// by IsInfoEnabled.
        /// </summary>
        public void Info(object message, Exception exception)
        {
            Info(message.ToString(), exception);
        }

        public void Info(object message)
        {
            Info(message.ToString());
        }

        public void InfoFormat(string format, object arg0)
        {
            Info(string.Format(format, arg0));
        }

        public void InfoFormat(string format, params object[] args)
        {
            Info(string.Format(format, args));
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            Info(string.Format(provider, format, args));
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            Info(string.Format(format, arg0, arg1));
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            Info(string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Same routing as the Debug overloads, ending in the private Warn methods that are gated
        /// by IsWarnEnabled.
        /// </summary>
        public void Warn(object message, Exception exception)
        {
            Warn(message.ToString(), exception);
        }

        public void Warn(object message)
        {
            Warn(message.ToString());
        }

        public void WarnFormat(string format, object arg0)
        {
            Warn(string.Format(format, arg0));
        }

        public void WarnFormat(string format, params object[] args)
        {
            Warn(string.Format(format, args));
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            Warn(string.Format(provider, format, args));
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            Warn(string.Format(format, arg0, arg1));
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            Warn(string.Format(format, arg0, arg1, arg2));
        }

        /// <summary>
        /// Reading this property always throws NotSupportedException, so callers cannot reach an
        /// underlying logger through it.
        /// </summary>
        public object Logger
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        #endregion
        
        #region Log configurations

        // read the log configuration file found in the personal folder
        private void ReadConfiguration()
        {
            // The file is looked up by ConfigFileName in the user's personal folder; when it is
            // missing, every setting stays as the constructor left it.
            string configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ConfigFileName);
            if (!File.Exists(configFilePath))
            {
                return;
            }

            using (XmlTextReader reader = new XmlTextReader(configFilePath))
            {
                // Skips ahead to the first log4net element anywhere in the document; without one,
                // nothing is changed.
                if (!reader.ReadToFollowing("log4net"))
                {
                    return;
                }

                ReadLog4Net(reader);

                // Any rolling style other than Size switches every level off. This overrides flags
                // from the constructor and from the root level, since RollFile can only roll by
                // size.
                if (RollingStyle != RollingStyles.Size)
                {
                    IsDebugEnabled = false;
                    IsInfoEnabled = false;
                    IsWarnEnabled = false;
                    IsErrorEnabled = false;
                    IsFatalEnabled = false;
                }
            }
        }

        /// <summary>
        /// Walks the children of log4net until its end tag. ReadAppender and ReadRoot consume up to
        /// their own end tags, so this loop resumes after them; elements with other names are read
        /// past without effect.
        /// </summary>
        private void ReadLog4Net(XmlTextReader reader)
        {
            bool isEndOfElement = false;
            while (!isEndOfElement && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "appender")
                        {
                            ReadAppender(reader);
                        }
                        else if (reader.Name == "root")
                        {
                            ReadRoot(reader);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "log4net")
                        {
                            isEndOfElement = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only an appender whose name attribute is exactly RollingLogFileAppender is read. For any
        /// other appender, the reader is left on its start tag and the caller's loop walks past its
        /// contents. Each recognised child takes its setting from its value attribute; a missing
        /// attribute or an unparseable value throws.
        /// </summary>
        private void ReadAppender(XmlTextReader reader)
        {
            string name = reader.GetAttribute("name");
            if (name != "RollingLogFileAppender")
            {
                return;
            }
            bool isEndOfElement = false;
            while (!isEndOfElement && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "file")
                        {
                            // A "file" value from the configuration replaces the path given to the
                            // constructor; its folder is created here.
                            LogFileName = reader.GetAttribute("value");
                            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LogFileName)));
                        }
                        else if (reader.Name == "rollingStyle")
                        {
                            // Parsed case-insensitively, so the value size maps to Size; a name
                            // outside the enum throws ArgumentException.
                            RollingStyle = (RollingStyles)Enum.Parse(typeof(RollingStyles), reader.GetAttribute("value"), true);
                        }
                        else if (reader.Name == "maxSizeRollBackups")
                        {
                            MaxSizeRollBackups = int.Parse(reader.GetAttribute("value"));
                        }
                        else if (reader.Name == "maximumFileSize")
                        {
                            // Upper-cased here so units written in any case, such as 10mb, match
                            // the suffix checks in SetMaxFileSize.
                            SetMaxFileSize(reader.GetAttribute("value").ToUpper());
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "appender")
                        {
                            isEndOfElement = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Strips one unit suffix and multiplies: 10MB becomes 10 * 1024 * 1024 = 10485760, 512KB
        /// becomes 524288, and a bare number is taken as bytes. int.Parse accepts surrounding
        /// spaces, so 10 MB parses as well.
        /// </summary>
        private void SetMaxFileSize(string value)
        {
            if (value.Contains("GB"))
            {
                value = value.Replace("GB", string.Empty);
                MaxFileSize = int.Parse(value) * 1024 * 1024 * 1024;
            }
            else if (value.Contains("MB"))
            {
                value = value.Replace("MB", string.Empty);
                MaxFileSize = int.Parse(value) * 1024 * 1024;
            }
            else if (value.Contains("KB"))
            {
                value = value.Replace("KB", string.Empty);
                MaxFileSize = int.Parse(value) * 1024;
            }
            else
            {
                MaxFileSize = int.Parse(value);
            }
        }

        /// <summary>
        /// Reads level elements inside root until its end tag. Each one adds levels through
        /// SetLoggingOptions, so several level elements combine.
        /// </summary>
        private void ReadRoot(XmlTextReader reader)
        {
            bool isEndOfElement = false;
            while (!isEndOfElement && reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "level")
                        {
                            SetLoggingOptions(reader.GetAttribute("value").ToUpper());
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "root")
                        {
                            isEndOfElement = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Turns on the named level and every more severe one; WARN, for example, sets Warn, Error
        /// and Fatal, and ALL is handled like DEBUG. Flags are only set here, never cleared, so
        /// levels already enabled stay on, and an unrecognised value such as OFF changes nothing.
        /// </summary>
        private void SetLoggingOptions(string value)
        {
            switch (value)
            {
                case "ALL":
                case "DEBUG":
                    IsDebugEnabled = true;
                    IsInfoEnabled = true;
                    IsWarnEnabled = true;
                    IsErrorEnabled = true;
                    IsFatalEnabled = true;
                    break;
                case "INFO":
                    IsInfoEnabled = true;
                    IsWarnEnabled = true;
                    IsErrorEnabled = true;
                    IsFatalEnabled = true;
                    break;
                case "WARN":
                    IsWarnEnabled = true;
                    IsErrorEnabled = true;
                    IsFatalEnabled = true;
                    break;
                case "ERROR":
                    IsErrorEnabled = true;
                    IsFatalEnabled = true;
                    break;
                case "FATAL":
                    IsFatalEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Runs after every append. Once the file reaches MaxFileSize, the backups shift up by one
        /// and the live file becomes name.1, so the next append creates a fresh file. With 5
        /// backups, name.5 is deleted, then name.4 moves to name.5 and so on down to name.1 to
        /// name.2, and finally name moves to name.1.
        /// </summary>
        private void RollFile()
        {
            FileInfo info = new FileInfo(LogFileName);
            if (info.Length >= MaxFileSize)
            {
                // The oldest slot is cleared first because File.Move does not overwrite an
                // existing target.
                string oldestBackupFileName = string.Format("{0}.{1}", LogFileName, MaxSizeRollBackups);
                if (File.Exists(oldestBackupFileName))
                    File.Delete(oldestBackupFileName);
                // Descending order matters: moving 1 to 2 before 2 to 3 would hit an existing
                // file. Missing numbers are skipped, so gaps in the sequence are tolerated.
                for (int i = MaxSizeRollBackups - 1; i > 0; i--)
                {
                    string sourceFileName = string.Format("{0}.{1}", LogFileName, i);
                    string destFileName = string.Format("{0}.{1}", LogFileName, i + 1);
                    if (File.Exists(sourceFileName))
                    {
                        System.IO.File.Move(sourceFileName, destFileName);
                    }
                }
                System.IO.File.Move(LogFileName, string.Format("{0}.{1}", LogFileName, 1));
            }
        }
        #endregion
        
        #region Private methods

        /// <summary>
        /// Each private level method checks the copy flag and its level before locking, so disabled
        /// levels never wait on the lock. The lock serialises appending and rolling across threads,
        /// so one thread cannot rename the file while another is writing to it.
        /// </summary>
        private void Info(string message)
        {
            if (_isDisabled || !IsInfoEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Info");
            }
        }

        private void Info(Exception exc)
        {
            if (_isDisabled || !IsInfoEnabled)
                return;

            lock (this)
            {
                AppendLog(exc, "Info");
            }
        }

        /// <summary>
        /// The message and the exception text are appended under one lock, so no other thread's
        /// entry falls between them. Because each append may roll, the two can still land in
        /// different files if the limit is crossed between them.
        /// </summary>
        private void Info(string message, Exception exc)
        {
            if (_isDisabled || !IsInfoEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Info");
                AppendLog(exc, "Info");
            }
        }

        private void Warn(string message)
        {
            if (_isDisabled || !IsWarnEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Warn");
            }
        }

        private void Warn(Exception exc)
        {
            if (_isDisabled || !IsWarnEnabled)
                return;

            lock (this)
            {
                AppendLog(exc, "Warn");
            }
        }

        private void Warn(string message, Exception exc)
        {
            if (_isDisabled || !IsWarnEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Warn");
                AppendLog(exc, "Warn");
            }
        }

        private void Debug(string message)
        {
            if (_isDisabled || !IsDebugEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Debug");
            }
        }

        private void Debug(Exception exc)
        {
            if (_isDisabled || !IsDebugEnabled)
                return;

            lock (this)
            {
                AppendLog(exc, "Debug");
            }
        }

        private void Debug(string message, Exception exc)
        {
            if (_isDisabled || !IsDebugEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Debug");
                AppendLog(exc, "Debug");
            }
        }

        private void Error(string message)
        {
            if (_isDisabled || !IsErrorEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Error");
            }
        }

        private void Error(Exception exc)
        {
            if (_isDisabled || !IsErrorEnabled)
                return;


            lock (this)
            {
                AppendLog(exc, "Error");
            }
        }

        private void Error(string message, Exception exc)
        {
            if (_isDisabled || !IsErrorEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Error");
                AppendLog(exc, "Error");
            }
        }

        private void Fatal(string message)
        {
            if (_isDisabled || !IsFatalEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Fatal");
            }
        }

        private void Fatal(Exception exc)
        {
            if (_isDisabled || !IsFatalEnabled)
                return;

            lock (this)
            {
                AppendLog(exc, "Fatal");
            }
        }

        private void Fatal(string message, Exception exc)
        {
            if (_isDisabled || !IsFatalEnabled)
                return;

            lock (this)
            {
                AppendLog(message, "Fatal");
                AppendLog(exc, "Fatal");
            }
        }

        /// <summary>
        /// The exception is expanded to text by BuildExceptionMessage and then written as an
        /// ordinary entry with the same prefix.
        /// </summary>
        private void AppendLog(Exception ex, string messageType)
        {
            AppendLog(BuildExceptionMessage(ex, messageType), messageType);
        }

        /// <summary>
        /// Prefixes the message with the local time (month-day-year, 24-hour time and
        /// ten-thousandths of a second), the managed thread id and the level in brackets. The line
        /// is echoed to the console, appended to the file and followed by a size check for rolling.
        /// Callers hold the lock, which keeps the write and the roll together.
        /// </summary>
        private void AppendLog(string message, string messageType)
        {
            string content = string.Format("{0:MM-dd-yyyy HH:mm:ss:ffff} :{1}: [{2}] {3}",
                DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, messageType, message);
            Console.WriteLine(content);
            AppendText(LogFileName, content);
            RollFile();
        }

        /// <summary>
        /// Writes one UTF-8 line at the end of the given stream; closing the writer also closes
        /// that stream, so the caller cannot use fs afterwards.
        /// </summary>
        private void AppendText(FileStream fs, string value)
        {
            fs.Seek(0, SeekOrigin.End);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
            sw.WriteLine(value);
            sw.Close();
        }

        /// <summary>
        /// Opens the file for appending, creating it if absent, and writes one UTF-8 line. Any
        /// exception while opening or writing is caught and ignored, so a failed write loses the
        /// entry without reaching the logging caller. Closing the writer also closes the underlying
        /// stream.
        /// </summary>
        private void AppendText(string filename, string value)
        {
            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                fs = new FileStream(filename, FileMode.Append, FileAccess.Write);
                fs.Seek(0, SeekOrigin.End);
                sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
                sw.WriteLine(value);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }
        
        /// <summary>
        /// Builds a multi-line block with the local time, the level, the message, the stack trace
        /// and each Exception.Data entry as key:k, value:v; pairs. One indented Inner Exception
        /// block follows for each level of InnerException, so an exception wrapping one inner
        /// exception gives the outer block plus one inner block.
        /// </summary>
        private string BuildExceptionMessage(Exception ex, string logMessageType)
        {
            string logMessage = string.Format("Date: {0}, [Exception]\n {1}\n Message: {2}\n Stack: {3}",
                DateTime.Now.ToString(), logMessageType, ex.Message, ex.StackTrace);
            logMessage += "\n Data:";
            foreach (var key in ex.Data.Keys)
            {
                logMessage += string.Format(" key:{0}, value:{1};", key, ex.Data[key]);
            }
            // Follows the whole chain rather than only the first inner exception, reusing the
            // parameter as the cursor.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                logMessage += BuildInnerExceptionMessage(ex);
            }
            return logMessage;
        }

        /// <summary>
        /// Uses the outer block's layout without the date and level, indented by two spaces so it
        /// stands apart within the entry.
        /// </summary>
        private string BuildInnerExceptionMessage(Exception ex)
        {
            string logMessage = string.Format("\n  [Inner Exception]\n  Message: {0}\n  Stack: {1}",
                    ex.Message, ex.StackTrace);
            logMessage += "\n  Data:";
            foreach (var key in ex.Data.Keys)
            {
                logMessage += string.Format(" key:{0}, value:{1};", key, ex.Data[key]);
            }
            return logMessage;
        }
        #endregion
    }
}
