using System;
using System.IO;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The photos and signatures of entities, as files in the binary-objects folder. An entity's
    /// attribute holds the object's ID; a small record beside the file (&lt;ID&gt;.xml) names the
    /// file, the job and the session it was taken in.
    /// </summary>
    public class BinaryObjectHandler
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(BinaryObjectRecord));

        public BinaryObjectHandler(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string Folder { get; private set; }

        /// <summary>
        /// Records a file as a binary object of the job and returns its ID, the value an attribute
        /// keeps. A file outside the folder is copied into it.
        /// </summary>
        public object AddNewBinaryObject(string jobId, string sessionId, string fileName)
        {
            string id = Guid.NewGuid().ToString("N");
            string storedFileName = Path.Combine(Folder, Path.GetFileName(fileName));
            if (!string.Equals(Path.GetFullPath(fileName), Path.GetFullPath(storedFileName), StringComparison.Ordinal))
            {
                storedFileName = Path.Combine(Folder, id + Path.GetExtension(fileName));
                File.Copy(fileName, storedFileName);
            }
            var record = new BinaryObjectRecord { ID = id, FileName = Path.GetFileName(storedFileName), JobID = jobId, SessionID = sessionId };
            using (FileStream stream = File.Create(Path.Combine(Folder, id + ".xml")))
                _serializer.Serialize(stream, record);
            return id;
        }

        /// <summary>
        /// The file of a binary object, by the ID an attribute keeps; null when there is no such
        /// object.
        /// </summary>
        public string GetFileName(object value)
        {
            string recordFile = value == null ? null : Path.Combine(Folder, value + ".xml");
            if (recordFile == null || !File.Exists(recordFile))
                return null;
            using (FileStream stream = File.OpenRead(recordFile))
                return Path.Combine(Folder, ((BinaryObjectRecord)_serializer.Deserialize(stream)).FileName);
        }

        public class BinaryObjectRecord
        {
            [XmlAttribute]
            public string ID { get; set; }
            [XmlAttribute]
            public string FileName { get; set; }
            [XmlAttribute]
            public string JobID { get; set; }
            [XmlAttribute]
            public string SessionID { get; set; }
        }
    }
}
