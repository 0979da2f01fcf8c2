/*
 * An authorization request carrying one data string, and its response with a success flag and an
 * error message.
 */
namespace GNSSServerProxy.Operations
{
	public class AuthorizationOperation : IServerOperation
	{
		public string AuthorizationData { get; set; }

		public AuthorizationOperation()
		{
			AuthorizationData = null;
		}

		public AuthorizationOperation(string authorizationData)
		{
			AuthorizationData = authorizationData;
		}
	}

	/// <summary>
	/// Result starts false and ErrorMessage null, so a default response reads as not authorized.
	/// </summary>
	public class AuthorizationOperationResponse
	{
		public bool Result { get; set; }
		public string ErrorMessage { get; set; }

		public AuthorizationOperationResponse()
		{
			Result = false;
			ErrorMessage = null;
		}

		public AuthorizationOperationResponse(bool result, string errorMessage)
		{
			Result = result;
			ErrorMessage = errorMessage;
		}
	}
}
