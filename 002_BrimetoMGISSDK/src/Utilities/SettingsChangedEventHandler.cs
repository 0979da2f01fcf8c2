/*
 * Delegate shape for handlers receiving a sender and SettingsChangedEventArgs.
 */
namespace Brimeto.MGISSDK.Utilities {

    public delegate void SettingsChangedEventHandler( object sender, SettingsChangedEventArgs e );

}
