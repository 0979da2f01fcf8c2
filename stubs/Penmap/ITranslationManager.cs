// Stand-in for Penmap's translation contract (Brimeto.Penmap.Core.Utils.Interfaces.ITranslationManager).
namespace Brimeto.Penmap.Core.Utils.Interfaces
{
    public interface ITranslationManager
    {
        string GetTranslationFromId(string id);
    }
}
