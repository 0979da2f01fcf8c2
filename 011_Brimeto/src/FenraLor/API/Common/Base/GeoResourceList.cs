using System.Collections.Generic;

namespace FenraLor.API.Common.Base
{
    /// <summary>
    /// A generic list of SDK based resources
    /// </summary>
    public abstract class GeoResourceList<T> : IGeoResourceList where T : GeoResource
    {
        protected GeoResourceList()
        {
            // Starts with an empty list, so link lookups don't fail when the JSON has no links.
            Links = new List<GeoLink>();
        }

        /// <summary>
        /// A list of links that can relate to this resource
        /// </summary>
        public IEnumerable<GeoLink> Links { get; set; }

        /// <summary>
        /// The total number of resources that are still available to be received.
        /// This value can be used to know how often to request from the server
        /// </summary>
        public int Total { get; set; }

        /// <summary>
        /// Null if the response has no items; unlike Links, it is not initialised here.
        /// </summary>
        public IEnumerable<T> Items { get; set; }

        /// <summary>
        /// Returns the items themselves; despite its name this is not an IEnumerable
        /// implementation.
        /// </summary>
        public IEnumerable<GeoResource> GetEnumerator()
        {
            return Items;
        }
    }

}
