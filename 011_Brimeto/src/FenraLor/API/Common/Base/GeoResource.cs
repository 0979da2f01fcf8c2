using System.Collections.Generic;

namespace FenraLor.API.Common.Base
{
    /// <summary>
    /// Identifies the type of resource prefix name for a resource that is used
    /// when creating an id able to be globally unique across the SDK.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class GeoResourcePrefixNameAttribute : System.Attribute
    {
        /// <summary>
        /// The resource type argument is accepted but not stored.
        /// </summary>
        public GeoResourcePrefixNameAttribute(string resourceType)
        {
        }
    }

    /// <summary>
    /// Represents an instance of a resource
    /// </summary>
    public class GeoResource : IResourceId, IGeoLinkResource
    {
        /// <summary>
        /// Empty constructor for serialization
        /// </summary>
        public GeoResource()
        {
            // Starts with an empty list, so link lookups don't fail when the JSON has no links.
            Links = new List<GeoLink>();
        }

        /// <summary>
        /// A list of links that can relate to this resource
        /// </summary>
        public IEnumerable<GeoLink> Links { get; set; }



        /// <summary>
        /// The globally unique resource Id
        /// </summary>
        public string Id { get; set; }
    }

}
