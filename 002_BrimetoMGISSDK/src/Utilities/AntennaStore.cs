using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Globalization;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Reads antenna.ini and receiverantenna.ini from ConfigurationFolder. Missing files give empty
    /// or null results, never exceptions.
    /// </summary>
    public class AntennaStore
    {
        const string _antennaIni = "antenna.ini";
        const string _receiverantennaIni = "receiverantenna.ini";

        public static string ConfigurationFolder = string.Empty;
        /// <summary>
        /// When true, the last GetAntennaDefinitionsForReceiver result is kept per instance with its
        /// receiver name. Later lookups for that receiver, and antenna and method lookups, use it.
        /// </summary>
        public static bool CacheConfigurationData = false;
        private List<AntennaDefinition> _cache = null;
        private string _cacheReceiverName = null;

        /// <summary>
        /// Only logs the state of the configuration folder and files; construction always succeeds.
        /// </summary>
        public AntennaStore()
        {
            // Check may not be right
            if (string.IsNullOrEmpty(ConfigurationFolder))
                Log.Instance.Debug("AntennaStore.ConfigurationFolder not set");

            // Check may not be right
            if (!Directory.Exists(ConfigurationFolder) || 
                !File.Exists(Path.Combine(ConfigurationFolder, _antennaIni)) ||
                !File.Exists(Path.Combine(ConfigurationFolder, _receiverantennaIni)))
                Log.Instance.DebugFormat("ConfigurationFolder [{0}] or files do not exist.", ConfigurationFolder);
        }

        /// <summary>
        /// Returns definitions for the named receiver. With no name, it returns every antenna
        /// listed in the [Mapping] section of antenna.ini.
        /// </summary>
        public ReadOnlyCollection<AntennaDefinition> GetAntennaDefinitionsForReceiver(string receiverName)
        {
            // Check for the cache..
            if (_cache != null && _cacheReceiverName == receiverName)
                return _cache.AsReadOnly();

            // Make the new list
            List<AntennaDefinition> list = new List<AntennaDefinition>();

            // Open the files
            StreamReader antennaReader = GetAntennaIniStreamReader();
            StreamReader receiverAntennaReader = GetReceiverAntennaIniStreamReader();

            // Make sure they exist
            if (antennaReader == null || receiverAntennaReader == null)
            {
                if (antennaReader != null) antennaReader.Dispose();
                if (receiverAntennaReader != null) receiverAntennaReader.Dispose();
                return list.AsReadOnly();
            }

            using (antennaReader)
            using (receiverAntennaReader)
            {
                // Get the list of available sections
                List<string> antennaNames = null;

                // No receiver name, use the mapping list
                if (string.IsNullOrEmpty(receiverName))
                {
                    // Both readers open at the start of their files. In the [Mapping] case antennaReader
                    // is read forward past that section, then rewound for ReadAntennaDefinitions.
                    antennaNames = GetAntennaNames(antennaReader, "[Mapping]");
                    antennaReader.BaseStream.Seek(0, SeekOrigin.Begin);
                    antennaReader.DiscardBufferedData();

                    // need to strip off anything after the , in the name
                    for (int i = 0; i < antennaNames.Count; i++)
                    {
                        // For "AB,x" it keeps "AB".
                        int index = antennaNames[i].IndexOf(',');
                        if (index > 0)
                            antennaNames[i] = antennaNames[i].Substring(0, index);
                    }
                }
                else
                {
                    antennaNames = GetAntennaNames(receiverAntennaReader, string.Format("[{0}]", receiverName));
                }

                // none found
                if (antennaNames.Count == 0)
                    return list.AsReadOnly();

                // step through the file again to retrieve install of the relview
                list = ReadAntennaDefinitions(antennaReader, antennaNames);
            }

            // Store new stuff
            if(CacheConfigurationData)
            {
                _cache = list;
                _cacheReceiverName = receiverName;
            }

            // Return result
            return list.AsReadOnly();
        }

        /// <summary>
        /// methodCode is a zero-based index into the antenna's methods, in the cache or the file.
        /// </summary>
        public MeasurementMethod? GetMeasurementMethod(string antennaCode, string methodCode)
        {
            // See if we can find the method
            int index = -1;
            try
            {
                // A code that is not a number leaves index at -1, which gives null below.
                index = int.Parse(methodCode);
            }
            catch (Exception) { }

            // Do we have the cache
            if (_cache != null)
            {
                foreach (AntennaDefinition a in _cache)
                {
                    if (a.CharCode == antennaCode)
                    {
                        // Check index
                        if (index < 0 || index >= a.MeasurementMethods.Count())
                            return null;

                        // Return result
                        return a.MeasurementMethods[index];
                    }
                }

                return null;
            }

            // No cache so do it the hard way

            // Form strings for match
            string charCodeLine = string.Format("CharCode={0}", antennaCode);

            // Open the file
            StreamReader antennaReader = GetAntennaIniStreamReader();

            // Check file exists
            if (antennaReader == null)
            {
                return null;
            }

            // find what is required...
            using (antennaReader)
            {
                string line = null;
                bool found = false;

                // read through to find antenna record
                while ((line = antennaReader.ReadLine()) != null)
                {
                    if (line.Trim() == charCodeLine)
                    {
                        found = true;
                        break;
                    }
                }

                // If not found return null
                if (!found)
                    return null;

                // Read through file to see if we can find it
                while ((line = antennaReader.ReadLine()) != null)
                {
                    // Have we gone too far
                    if (line.StartsWith("["))
                    {
                        // Reaching the next section header means the antenna has no such method.
                        break;
                    }

                    // See if this is the one
                    if (line.StartsWith("MeasMethod"))
                    {
                        // A value containing an extra '=' splits into more than two parts and is
                        // skipped.
                        string[] values = line.Split("=".ToCharArray());
                        if (values.Count() == 2)
                        {
                            // Methods that do not parse are not counted, as in the cache
                            MeasurementMethod? method = GetMethodFromString(values[1]);
                            if (method.HasValue && index-- == 0)
                                return method;
                        }
                    }
                }
            }

            // Could not find
            return null;
        }

        /// <summary>
        /// Returns the whole section holding the matching CharCode line, named from its header.
        /// </summary>
        public AntennaDefinition? GetAntennaDefinition(string antennaCode)
        {
            // Do we have the cache
            if (_cache != null)
            {
                foreach (AntennaDefinition a in _cache)
                {
                    if (a.CharCode == antennaCode)
                        return a;
                }

                return null;
            }

            // Form strings for match
            string charCodeLine = string.Format("CharCode={0}",antennaCode);

            // Open the file
            StreamReader file = GetAntennaIniStreamReader();

            // Check file exists
            if (file == null)
            {
                return null;
            }

            // Starting list
            List<string> startLines = new List<string>();

            // Read from the top of the section looking for the receiver
            using (file)
            {
                string line = null;
                bool found = false;

                string name = string.Empty;

                // Read until we find the section
                while ((line = file.ReadLine()) != null)
                {
                    // Start of new section
                    if (line.StartsWith("["))
                    {
                        // Lines seen earlier in the same section are kept in startLines, so Name
                        // and similar keys above CharCode are still parsed.
                        name = line.Substring(1).TrimEnd("]".ToCharArray());
                        startLines.Clear();
                    }
                    else
                    {
                        // Store line in case we find
                        startLines.Add(line);

                        // Check if we have match?
                        if (line.Trim() == charCodeLine)
                        {
                            found = true;
                            break;
                        }
                    }
                }

                // If not found return null
                if (!found)
                    return null;

                // Create lines to have all the info
                ReadLinesToNextSection(file, startLines);

                // Convert to return struct
                return ExtractAntennaInfo(name, startLines);
            }
        }

        /// <summary>
        /// Opens antenna.ini from ConfigurationFolder, or gives null when it is missing.
        /// </summary>
        public virtual StreamReader GetAntennaIniStreamReader()
        {
            string path = Path.Combine(ConfigurationFolder, _antennaIni);
            return File.Exists(path) ? new StreamReader(path) : null;
        }

        /// <summary>
        /// Opens receiverantenna.ini from ConfigurationFolder, or gives null when it is missing.
        /// </summary>
        public virtual StreamReader GetReceiverAntennaIniStreamReader()
        {
            string path = Path.Combine(ConfigurationFolder, _receiverantennaIni);
            return File.Exists(path) ? new StreamReader(path) : null;
        }

        #region Class Implementation

        /// <summary>
        /// Reads forward from the reader's current position. Afterwards the reader sits just past
        /// the first header of the next section, or at end of file.
        /// </summary>
        private List<string>GetAntennaNames(StreamReader file, string section)
        {
            // Create a new list
            List<string> list = new List<string>();

            // Read from the top of the section looking for the receiver
            string line = null;
            bool found = false;

            // Read until we find the section
            while ((line = file.ReadLine()) != null)
            {
                // Check if we have match?
                if (line.Trim() == section)
                {
                    found = true;
                    break;
                }
            }

            // If not found return empty list
            if (!found)
                return list;

            // Read through the file until we find the section
            while ((line = file.ReadLine()) != null)
            {
                // Is this a new section we have come to the end
                if (line.StartsWith("["))
                {
                    break;
                }

                // Strip off anything after default=
                int index = line.IndexOf(",default=");
                // Drops any ",default=" suffix so the '=' split gives exactly key and value.
                if (index > 0)
                    line = line.Substring(0, index);

                // Check if this is valid antenna
                string []values = line.Split("=".ToCharArray());

                // what can we find
                if (values.Count() == 2)
                {
                    // check for Starting string
                    if (values[0].StartsWith("Ant"))
                        list.Add(values[1]);
                }
            }
            return list;
        }

        /// <summary>
        /// ReadLinesToNextSection hands back the next header line, which is looked at next.
        /// </summary>
        private List<AntennaDefinition> ReadAntennaDefinitions(StreamReader file, List<string> antennaNames)
        {
            List<AntennaDefinition> defs = new List<AntennaDefinition>();

            string line = null, header = null;

            // Read through the file until we find the section
            while ((line = header ?? file.ReadLine()) != null)
            {
                header = null;
                // Is this a new section
                if (line.StartsWith("["))
                {
                    line = line.Substring(1).TrimEnd("]".ToCharArray());

                    // is this one of the sections we are looking for
                    if (antennaNames.Contains(line))
                    {
                        // create new lists for the properties
                        List<string> properties = new List<string>();
                        
                        // Read the rot of the properties for this section
                        header = ReadLinesToNextSection(file, properties);

                        // Extract out info
                        defs.Add(ExtractAntennaInfo(line, properties));
                    }
                }
            }

            return defs;
        }

        // Updated the list to contain all the properties found in the current section, and gives the
        // next section's header line, or null at the end of the file
        private string ReadLinesToNextSection(StreamReader file, List<string> properties)
        {
            string line;
            while ((line = file.ReadLine()) != null)
            {
                // Is this a new section
                if (line.StartsWith("["))
                {
                    return line;
                }

                // not blank add to list
                if(!string.IsNullOrEmpty(line.Trim()))
                    properties.Add(line);
            }
            return null;
        }

        /// <summary>
        /// Unknown keys are ignored. MeasurementMethods holds the methods that parse, and is empty
        /// when none does.
        /// </summary>
        private AntennaDefinition ExtractAntennaInfo(string name, List<string> properties)
        {
            AntennaDefinition ad = new AntennaDefinition();
            ad.Name = name;
            ad.Internal = false;
            List<MeasurementMethod> methods = new List<MeasurementMethod>();

            foreach (string p in properties)
            {
                // New section done finding properties
                if (p.StartsWith("["))
                {
                    break;
                }

                // remove blanks
                if (string.IsNullOrEmpty(p))
                {
                    // Blank lines end parsing, although ReadLinesToNextSection has already
                    // filtered them out.
                    break;
                }

                // Get the attributes
                string[] keyValue = p.Split("=".ToCharArray());

                // Split worked
                if (keyValue.Count() == 2)
                {
                    // Check for useful ones
                    if (keyValue[0] == "Name")
                        ad.DisplayName = keyValue[1].Trim();
                    else if (keyValue[0] == "CharCode")
                        ad.CharCode= keyValue[1].Trim();
                    else if (keyValue[0] == "Internal")
                        ad.Internal = keyValue[1].Trim() == "1" ? true : false;
                    else if (keyValue[0].StartsWith("MeasMethod"))
                    {
                        MeasurementMethod? method = GetMethodFromString(keyValue[1]);
                        if (method.HasValue)
                            methods.Add(method.Value);
                    }
                }
            }

            ad.MeasurementMethods = methods.ToArray();

            return ad;
        }

        /// <summary>
        /// Expects "radial,vertical,tape,name" with invariant-culture numbers. Too few fields or a
        /// bad number gives null. Quotes and spaces are trimmed from the name.
        /// </summary>
        private MeasurementMethod? GetMethodFromString(string methodStr)
        {
            try
            {
                MeasurementMethod method;
                string[] fields = methodStr.Split(",".ToCharArray());
                method.Radial = double.Parse(fields[0], CultureInfo.InvariantCulture);
                method.Vertical = double.Parse(fields[1], CultureInfo.InvariantCulture);
                method.Tape = double.Parse(fields[2], CultureInfo.InvariantCulture);
                method.Name = fields[3].Trim(" \"".ToCharArray());
                return method;
            }
            catch (Exception)
            {
                // Invalid cast for some reason
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Back up method for determing antenna types from receiver name
        /// </summary>
        /// <param name="receiverName"></param>
        /// <param name="isReceiverSiRF"></param>
        /// <param name="antennaType"></param>
        /// <param name="measurementMethod"></param>
        /// <returns></returns>
        public static bool GetDefaultAntennaInfo(string receiverName, bool isReceiverSiRF, out string antennaType, out string measurementMethod)
        {
            // True only for receivers whose default also supplies measurement method "0". Other
            // receivers get an antenna type with an empty method, and AntennaHeightHandler then
            // skips any correction.
            bool measApplies = false;

            // Default result
            antennaType = "E";
            measurementMethod = string.Empty;

            // See if we have a more reasonable idea of what the right antenna type may be
            switch (receiverName)
            {
                case "GeoXT 6000":
                    antennaType = "F0";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "GeoXH 6000":
                case "GeoXH 6000 (cm)":
                    antennaType = "F1";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "Geo5T":
                    antennaType = "F2";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "GeoXT 2008/3000":
                    antennaType = "F4";
                    break;

                case "GeoXM 2008/3000":
                    antennaType = "F5";
                    break;

                case "ProXT":
                    antennaType = "F8";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "ProXH":
                    antennaType = "F9";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "Geo7H":
                case "Geo7H (H-Star)":
                case "Geo 7X (H-Star)":
                case "Geo7H (cm)":
                    antennaType = "FB";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "R4":
                    antennaType = "I4";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "R8 Model 2":
                case "R8 Model 3":
                    antennaType = "I5";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "R6":
                    antennaType = "I6";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "R6 Model 2":
                    antennaType = "I7";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "Pro6T":
                    antennaType = "MX";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "Pro6H":
                    antennaType = "MW";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "GeoXH 2008/3000":
                    antennaType = "XG";
                    measApplies = true;
                    measurementMethod = "0";
                    break;

                case "Yuma":
                case "Yuma 2":
                    antennaType = "XA";
                    break;

                case "Generic NMEA":
                case "Generic SiRF":
                case"Generic u-blox Neo6T":
                case "Generic u-blox Neo6P":
                case "Generic u-blox Neo7P":
                case "Juno Series S":
                case "Juno Series 3":
                case "Juno Series 5":
                case "Juno T41":
                    antennaType = "XE";
                    break;

                case "Nomad":
                case "Nomad 900G":
                    antennaType = "XF";
                    break;

                default :
                    // For receivers not listed, the SiRF flag alone chooses between the two
                    // fallback types.
                    if (isReceiverSiRF)
                    {
                        antennaType = "XF";
                        break;
                    }

                    antennaType = "XG";
                    break;
            }

            return measApplies;
        }
    }
}
