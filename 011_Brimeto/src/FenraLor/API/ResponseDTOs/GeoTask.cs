using System;
using System.Collections.Generic;

namespace FenraLor.API.ResponseDTOs
{
    /// <summary>
    /// Represents a single geo task
    /// </summary>
    [FenraLor.API.Common.Base.GeoResourcePrefixName("task")]
    public class GeoTask : FenraLor.API.Common.Base.GeoResource
    {
        /// <summary>
        /// A user readable name for this task
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Nonvisual information, set by the system
        /// </summary>
        public string Notes { get; set; }


        /// <summary>
        /// Id's of the features that need to be colleted by field techs
        /// </summary>
        public IEnumerable<string> FeatureIDs { get; set; }

        /// <summary>
        /// The total number of feature IDs
        /// </summary>
        public int TotalFeatures { get; set; }


        /// <summary>
        /// Id's of the features that have been returned by field techs
        /// </summary>
        public IEnumerable<string> CollectedFeatureIDs { get; set; }

        /// <summary>
        /// The total number of collected features
        /// </summary>
        public int CollectedFeatures { get; set; }


        /// <summary>
        /// IDs of features that have been collected in the field
        /// but have not yet been collected by the office.
        /// </summary>
        public IEnumerable<string> NewCollectedFeatureIDs { get; set; }

        /// <summary>
        /// The number of features that have been collected in the
        /// field but have not yet been collected by the office.
        /// </summary>
        public int NewCollectedFeatures { get; set; }


        /// <summary>
        /// The number of user tasks (field techs) that can collect
        /// data that has been allocated
        /// </summary>
        public int TotalUserTaskAllocations { get; set; }
        
        public DateTime CreatedUtc { get; set; }

        public DateTime LastModifiedUtc { get; set; }
    }

    /// <summary>
    /// A paged list of tasks
    /// </summary>
    public class GeoTasks : FenraLor.API.Common.Base.GeoResourceList<GeoTask>
    {
    }
}
