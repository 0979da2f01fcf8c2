using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace Brimeto.OBVANEX.DataExchange
{
    /// <summary>
    /// The app's link to the data exchange service: sign-in, the assignments of the signed-in user
    /// or device, the documents of projects and their entities, and what the app sends back. XML
    /// documents of this namespace's classes travel over HTTP under
    /// {Scheme}://{Server}:{Port}/dex; the session is a cookie kept in WebClient.Cookies.
    /// </summary>
    public class DataExchange
    {
        private const int TimeoutMs = 30000;

        private SSOLoginCredential _userCredential;
        private FILoginCredential _deviceCredential;

        public DataExchange()
        {
            Scheme = "https";
            Port = 443;
        }

        public string Server { get; set; }

        public string Scheme { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// The error of the last call that failed; null after one that succeeded.
        /// </summary>
        public Exception LastError { get; private set; }

        /// <summary>
        /// True when the last call reached the server and it answered with a server error (5xx).
        /// </summary>
        public bool LastErrorIndicatesServerProblem
        {
            get
            {
                var webException = LastError as WebException;
                if (webException == null || webException.Response == null)
                    return false;
                int status = (int)GetStatusCodeFromWebException(webException);
                return status >= 500 && status <= 599;
            }
        }

        /// <summary>
        /// The version of the service's data exchange, read at sign-in.
        /// </summary>
        public string Version { get; private set; }

        public static HttpStatusCode GetStatusCodeFromWebException(WebException ex)
        {
            var response = ex.Response as HttpWebResponse;
            return response == null ? 0 : response.StatusCode;
        }

        /// <summary>
        /// Signs a user in. The answer's memo code and entitlement tell what the user may do; a
        /// failed call gives a result with its Exception set.
        /// </summary>
        public LoginResult Login(string userName, string password)
        {
            _deviceCredential = null;
            _userCredential = new SSOLoginCredential { UserName = userName, Password = password };
            return SignIn("/login", _userCredential);
        }

        /// <summary>
        /// Signs an inspector device in with its hardware id, proposed name and password.
        /// </summary>
        public LoginResult LoginDevice(string hardwareId, string proposedName, string password)
        {
            _userCredential = null;
            _deviceCredential = new FILoginCredential { HardwareId = hardwareId, ProposedName = proposedName, Password = password };
            return SignIn("/devicelogin", _deviceCredential);
        }

        /// <summary>
        /// Ends the session and forgets the credentials.
        /// </summary>
        public void Logout()
        {
            if (_userCredential != null || _deviceCredential != null)
                TryCall(() => Send("POST", "/logout", null));
            _userCredential = null;
            _deviceCredential = null;
            WebClient.Cookies.SetCookies(BaseUri, "DexSession=; expires=" + DateTime.UtcNow.AddDays(-1).ToString("R"));
        }

        public bool HaveConnectivity()
        {
            return TryCall(() => Version = Receive("/version"));
        }

        /// <summary>
        /// True when the session is valid; a session the server no longer knows is signed in again
        /// with the credentials of the last sign-in.
        /// </summary>
        public bool HaveAuthenticatedConnectivity(out string organization)
        {
            organization = string.Empty;
            if (_userCredential == null && _deviceCredential == null)
                return false;

            LoginResult result = null;
            if (!TryCall(() => result = FromXml<LoginResult>(Receive("/session"))))
            {
                var webException = LastError as WebException;
                if (webException == null || GetStatusCodeFromWebException(webException) != HttpStatusCode.Unauthorized)
                    return false;
                result = _userCredential != null ? SignIn("/login", _userCredential) : SignIn("/devicelogin", _deviceCredential);
            }

            if (result == null || !result.Authenticated)
                return false;
            organization = result.Organization;
            return true;
        }

        public Assignments GetAssignments()
        {
            return FromXml<Assignments>(Receive("/assignments"));
        }

        public SystemSettings GetSystemSettings()
        {
            return FromXml<SystemSettings>(Receive("/systemsettings"));
        }

        public OrganizationFieldSettings GetOrganizationFieldSettings()
        {
            return FromXml<OrganizationFieldSettings>(Receive("/organizationsettings"));
        }

        /// <summary>
        /// The document of a project: its forms and jobs.
        /// </summary>
        public string GetProject(Guid projectId)
        {
            return Receive("/projects/" + projectId);
        }

        /// <summary>
        /// The document of a field system configuration (its realtime settings).
        /// </summary>
        public string GetFieldSystemConfiguration(Guid configurationId)
        {
            return Receive("/fieldsystemconfigurations/" + configurationId);
        }

        /// <summary>
        /// The ids of the entities the server holds for a project.
        /// </summary>
        public List<Guid> GetEntityIds(Guid projectId)
        {
            var ids = new List<Guid>();
            foreach (string line in Receive("/projects/" + projectId + "/entities").Split('\n'))
            {
                Guid id;
                if (Guid.TryParse(line.Trim(), out id))
                    ids.Add(id);
            }
            return ids;
        }

        public string GetEntity(Guid projectId, Guid entityId)
        {
            return Receive("/projects/" + projectId + "/entities/" + entityId);
        }

        public void SendEntity(Guid projectId, Guid entityId, string document)
        {
            Send("PUT", "/projects/" + projectId + "/entities/" + entityId, document);
        }

        /// <summary>
        /// Sends a photo or signature of a sent entity under the value its attribute keeps; the
        /// server then names the image's address in place of that value in the entity's document.
        /// </summary>
        public void SendImage(Guid projectId, Guid entityId, string value, string fileName)
        {
            Send("PUT", "/projects/" + projectId + "/entities/" + entityId + "/images/" + value + Path.GetExtension(fileName), File.ReadAllBytes(fileName), "application/octet-stream");
        }

        /// <summary>
        /// Hands a completed job back; the server takes it out of the assignments.
        /// </summary>
        public void CompleteJob(Guid projectId, Guid jobId)
        {
            Send("POST", "/projects/" + projectId + "/jobs/" + jobId + "/complete", null);
        }

        private Uri BaseUri
        {
            get { return new Uri(Scheme + "://" + Server + ":" + Port + "/dex"); }
        }

        private LoginResult SignIn(string path, object credential)
        {
            LoginResult result = null;
            if (!TryCall(() =>
            {
                Version = Receive("/version");
                result = FromXml<LoginResult>(Send("POST", path, ToXml(credential)));
            }))
            {
                result = new LoginResult { Authenticated = false, Exception = LastError };
            }
            return result;
        }

        private bool TryCall(Action call)
        {
            try
            {
                call();
                LastError = null;
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex;
                return false;
            }
        }

        private string Receive(string path)
        {
            return Send("GET", path, null);
        }

        private string Send(string method, string path, string body)
        {
            return Send(method, path, body == null ? null : Encoding.UTF8.GetBytes(body), "application/xml; charset=utf-8");
        }

        private string Send(string method, string path, byte[] body, string contentType)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUri + path);
            request.Method = method;
            request.Timeout = TimeoutMs;
            request.KeepAlive = false;
            WebClient.SetAuthenticationCookie(request);
            WebClient.SetProxy(request);
            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            else if (method != "GET")
            {
                request.ContentLength = 0;
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static string ToXml(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        private static T FromXml<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
