/*
 * Pairs a display name and prompt with one internet correction source type.
 */
namespace Brimeto.BRANELOR.PuckApp.Core.Common
{
    public class InternetTypeWrapper
    {
        public string Name { get; set; }
        public SettingsManager.InternetSourceType InternetSourceType { get; set; }
        public string Prompt { get; set; }
    }
}
