/*
 * Supplies the log directory's absolute path through a read-only property.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common.Settings
{
	public interface IApplicationPaths
	{
		string LogDirectoryAbsolutePath { get; }
	}
}
