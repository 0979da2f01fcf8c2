namespace Brimeto.MGISSDK.Positions {
    #region ProviderType

    /// <summary>
    /// Defines types of providers that are available.
    /// </summary>
    public enum ProviderType
    {
            
            /// <summary>
            /// GNSS data provider.
            /// </summary>
            GNSS,

            /// <summary>
            /// Wireless provider.
            /// </summary>
            Network
    }

    #endregion ProviderType
}
