/*
 * Fetches projects, tasks and map caches from the server as JSON over HTTP and deserializes them
 * into the response list types. Each getter builds a request against InSphereBaseUri through
 * CreateRequest, then FromRequest reads and parses the reply. A failure returns null and leaves
 * the exception in LastError.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using FenraLor.API.ResponseDTOs;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Proxy class for making API calls to InSphere.
    /// </summary>
    public class InSphereApi
    {
	    public InSphereApi(string server)
	    {
			Server = server;
	    }

		public string Server { get; set; }

		public string UserAgent
	    {
			get { return "TerraFlex Mobile"; }
	    }

		/// <summary>
		/// Set on each failed request and not cleared by a later success, so check the returned
		/// value for null first.
		/// </summary>
		public Exception LastError { get; set; }

		/// <summary>
		/// https and port 443 unless the settings name others (SettingsManager.ServerScheme and
		/// ServerPort).
		/// </summary>
		public string Scheme { get; set; } = "https";

		public string Port { get; set; } = "443";

	    public string InSphereBaseUri
	    {
		    get
		    {
				// Built on each read from the current Scheme, Server and Port, so changing any of
				// them affects the next request.
				return Scheme + "://" + Server + ":" + Port + "/api";
		    }
	    }

		public GeoProjects GetProjects()
		{
			var request = CreateRequest("/projects");
			return FromRequest<GeoProjects>(request);
		}

		public GeoTasks GetTasksForProject(string projectId)
		{
			var request = CreateRequest(string.Format("/tasks?projectId={0}", projectId));
			return FromRequest<GeoTasks>(request);
		}

		public GeoMapCaches GetMapCaches()
		{
			var request = CreateRequest("/mapcaches");
			return FromRequest<GeoMapCaches>(request);
		}

		public GeoMapCaches GetMapCachesForProject(string projectId)
		{
			var request = CreateRequest(string.Format("/mapcaches?projectId={0}", projectId));
			return FromRequest<GeoMapCaches>(request);
		}

	    protected HttpWebRequest CreateRequest(string relUrl)
	    {
			var request = (HttpWebRequest)WebRequest.Create(InSphereBaseUri + relUrl);

			// Each call uses its own connection, which is not kept open after the response.
			request.KeepAlive = false;
			request.Accept = "application/json";
			request.UserAgent = UserAgent;
			request.AllowAutoRedirect = true;

			// Adds the shared authentication cookie and proxy settings to every request.
			Brimeto.OBVANEX.DataExchange.WebClient.SetAuthenticationCookie(request);
			Brimeto.OBVANEX.DataExchange.WebClient.SetProxy(request);

			return request;
	    }

		/// <summary>
		/// GetResponse throws for HTTP error statuses as well as network faults; every exception,
		/// including a JSON parse failure, ends in the catch and gives null for these class types.
		/// </summary>
		protected TGeoResource FromRequest<TGeoResource>(WebRequest request)
		{
			try
			{
				using (WebResponse response = request.GetResponse())
				{

					using (StreamReader reader = new StreamReader(response.GetResponseStream()))
					{
						string geoResourceAsJson = reader.ReadToEnd();
						return JsonConvert.DeserializeObject<TGeoResource>(geoResourceAsJson);
					}
				}
			}
			catch (Exception ex)
			{
				LastError = ex;
				return default(TGeoResource);
			}
		}
    }
}
