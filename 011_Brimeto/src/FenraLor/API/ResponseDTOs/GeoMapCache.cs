using System;
using FenraLor.API.Common.Base;

namespace FenraLor.API.ResponseDTOs
{
    /// <summary>
    /// Represents a single map cache 
    /// </summary>
    [GeoResourcePrefixName("map cache")]
    public class GeoMapCache : GeoResource
    {
        /// <summary>
        /// A user readable identifier for this map cache
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The size (in bytes) of the map cache file, use to predict download time
        /// </summary>
        public long FileSize { get; set; }
        
        /// <summary>
        /// Id of the location, or zero if not within a project area
        /// </summary>
        public string LocationId { get; set; }

        /// <summary>
        /// Name of the file submitted by the user
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// A path to poll for the status of processing this upload
        /// </summary>
        public string JobToken { get; set; }

        /// <summary>
        /// Current status of the map cache at time of the last GET
        /// </summary>
        public GeoMapCacheJobStatus Status { get; set; }

        /// <summary>
        /// Md5 value taken from the File, represented a clients8 byte hex array
        /// </summary>
        public string MD5 { get; set; }

        /// <summary>
        /// Indicates if the map cache has been sent as compressed or not
        /// </summary>
        public bool Compressed { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime UpdatedUtc { get; set; }
    }

    /// <summary>
    /// A list of map caches, paged and ordered by Created descending
    /// </summary>
    public class GeoMapCaches : GeoResourceList<GeoMapCache>
    {
    }
}
