// Stand-in for Penmap's folder contract (Brimeto.Penmap.IFolderProvider.IFolderProvider).
namespace Brimeto.Penmap.IFolderProvider
{
    public interface IFolderProvider
    {
        /// <summary>
        /// Path of the folder that holds the user's settings.
        /// </summary>
        string Settings { get; }
    }
}
