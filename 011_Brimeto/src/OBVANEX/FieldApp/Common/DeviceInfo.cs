using System;
using System.Xml.Serialization;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// An object used to represent device information.
    /// </summary>
    [XmlType("DeviceInfo")]
    public class DeviceInfo
    {
        #region PUBLIC PROPERTIES
        /// <summary>
        /// Element names are fixed by XmlElement, so renaming a property does not change the
        /// serialized form.
        /// </summary>
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Identifier")]
        public string Identifier { get; set; }

        [XmlElement("ModelType")]
        public string ModelType { get; set; }

        [XmlElement("DateConnected")]
        public DateTime DateConnected { get; set; }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceInfo()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Device name.</param>
        /// <param name="identifier">Device identifier.</param>
        /// <param name="modelType">Device model type.</param>
        /// <param name="dateConnected">Date time device was connected.</param>
        public DeviceInfo(string name, string identifier, string modelType, DateTime dateConnected)
        {
            Name = name;
            Identifier = identifier;
            ModelType = modelType;
            DateConnected = dateConnected;
        }
        #endregion
    }
}
