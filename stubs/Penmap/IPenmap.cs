// Stand-in for Penmap's application contract (Brimeto.Penmap.Core.Model.Interfaces.IPenmap).
namespace Brimeto.Penmap.Core.Model.Interfaces
{
    public interface IPenmap
    {
        /// <summary>
        /// File name of the template last opened, such as "template.Roads.txt".
        /// </summary>
        string LastTemplateName { get; }
    }
}
