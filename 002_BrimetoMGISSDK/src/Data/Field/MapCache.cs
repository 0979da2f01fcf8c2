using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Common;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// A base-map package assigned to a project: as the server describes it, and where and
    /// whether it is on the device.
    /// </summary>
    public class MapCache
    {
        [XmlAttribute]
        public string GlobalId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string FileName { get; set; }

        [XmlAttribute]
        public long FileSize { get; set; }

        [XmlAttribute]
        public MapCacheJobStatus Status { get; set; }

        [XmlAttribute]
        public string MD5 { get; set; }

        [XmlAttribute]
        public bool Compressed { get; set; }

        [XmlAttribute]
        public DateTime CreatedUtc { get; set; }

        [XmlAttribute]
        public DateTime UpdatedUtc { get; set; }

        public string Uri { get; set; }

        /// <summary>
        /// The file on the device: the download's target, then the unpacked package.
        /// </summary>
        public string LocalFileName { get; set; }

        [XmlAttribute]
        public bool Downloaded { get; set; }

        /// <summary>
        /// The map caches of every project on the device, each once.
        /// </summary>
        public static List<MapCache> GetMapCaches(DataManager dataManager)
        {
            var mapCaches = new List<MapCache>();
            foreach (Project project in dataManager.Projects)
                foreach (MapCache mapCache in project.MapCaches)
                    if (!mapCaches.Exists(m => m.GlobalId == mapCache.GlobalId))
                        mapCaches.Add(mapCache);
            return mapCaches;
        }

        /// <summary>
        /// Keeps this cache's file name and download state in every project that holds it.
        /// </summary>
        public void UpdateInDatabase(DataManager dataManager)
        {
            foreach (Project project in dataManager.Projects)
            {
                MapCache stored = project.MapCaches.Find(m => m.GlobalId == GlobalId);
                if (stored == null)
                    continue;
                stored.LocalFileName = LocalFileName;
                stored.Downloaded = Downloaded;
                dataManager.WriteProject(project);
            }
        }
    }
}
