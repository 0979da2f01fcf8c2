namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Enumerated list representing Invalid or Error values in positioning field
    /// </summary>
    public enum ErrorStatus
    {
        /// <summary>
        /// The device errors that follow take the implicit values 1 to 10.
        /// </summary>
        ErrorStatus_NoError = 0,
        // Device errors
        ErrorStatus_ConnectFailed,
        ErrorStatus_Timeout,
        ErrorStatus_CommError,
        ErrorStatus_ReadError,
        ErrorStatus_WriteError,
        ErrorStatus_ParityError,
        ErrorStatus_BufferOverrun,
        ErrorStatus_NotSupported,
        ErrorStatus_AccessDenied,
        ErrorStatus_FailedFirmwareCheck,

        // Server errors
        ErrorStatus_Expired = -1,
        ErrorStatus_ServerTimeout = 10000,
    }
}
