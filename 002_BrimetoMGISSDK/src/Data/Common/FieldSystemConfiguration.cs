using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// A mobile (field system) configuration: how the receiver gets its corrections. Kept as one
    /// XML document per configuration in the data manager's folder.
    /// </summary>
    public class FieldSystemConfiguration
    {
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(FieldSystemConfiguration));

        public FieldSystemConfiguration()
        {
            Settings = new FieldSystemConfigurationSettings();
        }

        [XmlIgnore]
        internal DataManager DataManager { get; set; }

        [XmlAttribute]
        public Guid ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public FieldSystemConfigurationSettings Settings { get; set; }

        /// <summary>
        /// Writes the configuration to its data manager's folder; false when it has none or the
        /// write fails.
        /// </summary>
        public bool Store()
        {
            if (DataManager == null)
                return false;
            try
            {
                DataManager.StoreFieldSystemConfiguration(this);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// The configuration with the given ID, or null.
        /// </summary>
        public static FieldSystemConfiguration GetFieldConfigurationByID(DataManager dataManager, Guid id)
        {
            return dataManager.FieldSystemConfigurations.Find(c => c.ID == id);
        }

        public static List<FieldSystemConfiguration> ReadAllFieldConfigurations(DataManager dataManager)
        {
            return new List<FieldSystemConfiguration>(dataManager.FieldSystemConfigurations);
        }

        /// <summary>
        /// Reads a configuration document (the form the device stores and the server sends).
        /// </summary>
        public static FieldSystemConfiguration Load(Stream stream)
        {
            return (FieldSystemConfiguration)_serializer.Deserialize(stream);
        }

        public static void Save(FieldSystemConfiguration configuration, Stream stream)
        {
            _serializer.Serialize(stream, configuration);
        }
    }
}
