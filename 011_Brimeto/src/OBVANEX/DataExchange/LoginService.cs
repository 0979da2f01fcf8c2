/*
 * XML-serializable request and response shapes for login. They cover file storage credentials with
 * a lifetime in seconds, device-based and user-name-based login credentials, and a login result.
 * Every data property except LoginResult.Exception is serialized as an attribute.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Brimeto.OBVANEX.DataExchange
{
    public class FileStorageServerCredential
    {
        [XmlAttribute]
        public string AwsHost { get; set; }

        [XmlAttribute]
        public string AwsBucketName { get; set; }

        [XmlAttribute]
        public string TrimmedOrganizatioName { get; set; }

        [XmlAttribute]
        public string AwsAccessKeyId { get; set; }

        [XmlAttribute]
        public string AwsSecretAccessKey { get; set; }

        [XmlAttribute]
        public string AwsSessionToken { get; set; }

        [XmlAttribute]
        public int DurationSeconds { get; set; }
    }

    public class FILoginCredential
    {
        [XmlAttribute]
        public string Password { get; set; }

        [XmlAttribute]
        public string HardwareId { get; set; }

        [XmlAttribute]
        public string ProposedName { get; set; }

        /// <summary>
        /// Returns only the hardware ID, so the string form of this credential leaves the password
        /// out.
        /// </summary>
        public override string ToString()
        {
            return HardwareId;
        }
    }

    public class SSOLoginCredential
    {
        [XmlAttribute]
        public string UserName { get; set; }

        [XmlAttribute]
        public string Password { get; set; }

        /// <summary>
        /// Returns only the user name, so printing this credential leaves the password out.
        /// </summary>
        public override string ToString()
        {
            return UserName;
        }
    }

    public class LoginResult
    {
        /// <summary>
        /// Fixed string codes kept with the result type; nothing in this class compares them
        /// against its own properties.
        /// </summary>
        public const string TSSOFail = "TSSOFail";
        public const string NoTFUser = "NoTFUser";
        public const string LimitWarn = "LimitWarn";
        public const string LimitError = "LimitError";
        public const string NoSubscription = "NoSubscription";
        public const string NoUserSeatAllocation = "NoUserSeatAllocation";
        public const string NoDeviceLicense = "NoDeviceLicense";
        public const string InvalidDexPassword = "InvalidDexPassword";
        public const string PendingInstall = "PendingIstall";
        public const string TerraFlexBasic = "TerraFlexBasic";
        public const string TerraFlexAdvanced = "TerraFlexAdvanced";
        
        [XmlAttribute]
        public string Organization { get; set; }

        [XmlAttribute]
        public int UserDeviceCount { get; set; }
        
        [XmlAttribute]
        public bool Authenticated { get; set; }

        /// <summary>
        /// To handle all of the asynchronous responses, we've put everything into the LoginMemoCode.
        /// </summary>
        [XmlAttribute]
        public string LoginMemoCode { get; set; }

        [XmlAttribute]
        public string Entitlement { get; set; }

        /// <summary>
        /// Held in memory only: XmlIgnore leaves it out of the serialized result, so it is lost if
        /// the result is written and read back.
        /// </summary>
        [XmlIgnore]
        public Exception Exception { get; set; }
    }
}
