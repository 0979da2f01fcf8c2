/*
 * Returns the log directory by reading the log folder from the application controller singleton on
 * every access.
 */
using Brimeto.BRANELOR.PuckApp.Core.Common.Settings;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class ApplicationPaths : IApplicationPaths
    {
        public string LogDirectoryAbsolutePath
        {
            get
            {
                return ApplicationController.Instance.LogFolder;
            }
        }
    }
}
