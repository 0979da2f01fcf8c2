/*
 * Defines a logging contract with five levels, Debug to Fatal, each offering an enabled flag,
 * plain message calls with an optional exception, and composite-format calls. An implementation
 * such as Log4netLogger carries the calls to a concrete logger, which the Logger property exposes.
 */
using System;

namespace Brimeto.MGISSDK.Utilities
{
	/// <summary>
	/// The logging interface shared by all the assemblies (see Log.Instance).
	/// </summary>
	public interface ILog
	{
		/// <summary>
		/// A caller can test these before building a costly message, so that work is skipped when
		/// the level would discard it.
		/// </summary>
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }

		void Debug(object message);
		void Debug(object message, Exception exception);
		/// <summary>
		/// The one-, two- and three-argument overloads let callers with few arguments avoid the
		/// array that a params call allocates.
		/// </summary>
		void DebugFormat(string format, object arg0);
		void DebugFormat(string format, object arg0, object arg1);
		void DebugFormat(string format, object arg0, object arg1, object arg2);
		void DebugFormat(string format, params object[] args);
		/// <summary>
		/// Takes an IFormatProvider so numbers and dates in the arguments are formatted in a chosen
		/// culture rather than the current one.
		/// </summary>
		void DebugFormat(IFormatProvider provider, string format, params object[] args);
		void Info(object message);
		void Info(object message, Exception exception);
		void InfoFormat(string format, object arg0);
		void InfoFormat(string format, object arg0, object arg1);
		void InfoFormat(string format, object arg0, object arg1, object arg2);
		void InfoFormat(string format, params object[] args);
		void InfoFormat(IFormatProvider provider, string format, params object[] args);
		void Warn(object message);
		void Warn(object message, Exception exception);
		void WarnFormat(string format, object arg0);
		void WarnFormat(string format, object arg0, object arg1);
		void WarnFormat(string format, object arg0, object arg1, object arg2);
		void WarnFormat(string format, params object[] args);
		void WarnFormat(IFormatProvider provider, string format, params object[] args);
		void Error(object message);
		void Error(object message, Exception exception);
		void ErrorFormat(string format, object arg0);
		void ErrorFormat(string format, object arg0, object arg1);
		void ErrorFormat(string format, object arg0, object arg1, object arg2);
		void ErrorFormat(string format, params object[] args);
		void ErrorFormat(IFormatProvider provider, string format, params object[] args);
		void Fatal(object message);
		void Fatal(object message, Exception exception);
		void FatalFormat(string format, object arg0);
		void FatalFormat(string format, object arg0, object arg1);
		void FatalFormat(string format, object arg0, object arg1, object arg2);
		void FatalFormat(string format, params object[] args);
		void FatalFormat(IFormatProvider provider, string format, params object[] args);

		/// <summary>
		/// The underlying logger object.
		/// </summary>
		object Logger { get; }
	}
}
