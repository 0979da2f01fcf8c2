using System;
using Brimeto.MGISSDK.Positions;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// The receiver side of the controller: the position source the app takes its positions from
    /// and the realtime configuration applied to it.
    /// </summary>
    public partial class ApplicationController
    {
        private IPositionSource _positionSource;

        /// <summary>
        /// Raised after PositionSource changed to another source.
        /// </summary>
        public event EventHandler PositionSourceChanged;

        /// <summary>
        /// Raised after the current realtime configuration was handed to the position source.
        /// </summary>
        public event EventHandler RealtimeConfigLoaded;

        /// <summary>
        /// The source of positions; the host's IPositionSourceSelector sets it. A new source gets
        /// the current realtime configuration.
        /// </summary>
        public IPositionSource PositionSource
        {
            get { return _positionSource; }
            set
            {
                if (_positionSource == value)
                {
                    return;
                }

                _positionSource = value;
                var handler = PositionSourceChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }

                ApplyCurrentMobileConfig(null);
            }
        }

        /// <summary>
        /// Hands the stored realtime configuration (SettingsManager.MobileConfigurationID) to the
        /// position source, unless it is the one given as applied before; null applies it anew.
        /// </summary>
        public void ApplyCurrentMobileConfig(Guid? previousMobileConfigurationID)
        {
            var mobileConfigurationID = SettingsManager.Instance.MobileConfigurationID;
            if (previousMobileConfigurationID != null && previousMobileConfigurationID == mobileConfigurationID)
            {
                return;
            }

            var realtimeConfigurationManager = _positionSource as IRealtimeConfigurationManager;
            if (realtimeConfigurationManager != null)
            {
                realtimeConfigurationManager.LoadConfiguration(mobileConfigurationID);
            }

            var handler = RealtimeConfigLoaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
