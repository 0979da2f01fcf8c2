namespace GNSSServerProxy
{
    /// <summary>
    /// The process-wide logger. Set once at start-up (the server's Main, the client's connection);
    /// every class logs through Instance.
    /// </summary>
    public static class Logger
    {
        public static ILogger Instance { get; set; }
    }
}
