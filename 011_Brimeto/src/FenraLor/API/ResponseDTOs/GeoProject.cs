using System;
using FenraLor.API.Common.Base;

namespace FenraLor.API.ResponseDTOs
{
    /// <summary>
    /// Contains a single geo project as defined by InSphere
    /// </summary>
    [GeoResourcePrefixName("project")]
    public class GeoProject : GeoResource
    {
        /// <summary>
        /// The FeatureType of the existing InSphere Project implementation
        /// </summary>
        public string ExternalId { get; set; }

        /// <summary>
        /// A user readable name for this Project
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A user provided descirption for this Project
        /// </summary>
        public string Description { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime LastModifiedUtc { get; set; }
    }

    /// <summary>
    /// A paged and sorted list of geo projects
    /// </summary>
    public class GeoProjects : GeoResourceList<GeoProject>
    {
    }
}
