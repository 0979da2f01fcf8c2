using System.Collections.Generic;

namespace FenraLor.API.Common.Base
{
    /// <summary>
    /// A resource with a globally unique id.
    /// </summary>
    public interface IResourceId
    {
        string Id { get; set; }
    }

    /// <summary>
    /// A page of a resource list: its links and the total number of resources.
    /// </summary>
    public interface IGeoResourceList
    {
        IEnumerable<GeoLink> Links { get; set; }

        int Total { get; set; }
    }
}
