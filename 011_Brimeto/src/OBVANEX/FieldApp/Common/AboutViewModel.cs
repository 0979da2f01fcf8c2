using Android.OS;
using Android.Telephony;
using AtlasCore;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class AboutViewModel : ViewModelBaseEx
	{
		public AboutViewModel()
			: base("AboutView")
		{
			// Read once at construction, so the shown version does not change for the life of this
			// view model.
			_softwareVersion = ApplicationController.Instance.AppVersion.ToString();
			
			_mvvmLightAttribution = TerraFlexStrings.MvvmLightAttribution;
		}

		public override void Initialize(object data)
		{
			// Populate the comms version at this time to avoid blocking the
			// UI thread
			_commsVersion = ApplicationController.Instance.DataExchangeVersion;

			if (String.IsNullOrEmpty(_commsVersion))
			{
				_commsVersion = "?";
			}
		}

		/// <summary>
		/// Bindable field for an About screen label
		/// </summary>
		public string Back
		{
			get { return TerraFlexStrings.Back; }
		}

		/// <summary>
		/// Bindable field for an About screen label
		/// </summary>
		public string SoftwareVersionLabel
		{
			get { return TerraFlexStrings.SoftwareVersion; }
		}

		/// <summary>
		/// Bindable field for an About screen label
		/// </summary>
		public string CommsVersionLabel
		{
			get { return TerraFlexStrings.CommsVersion; }
		}

		/// <summary>
		/// Bindable field for the Software version number
		/// </summary>
		public string SoftwareVersion
		{
			get
			{
				return _softwareVersion;
			}
			set
			{
				Set(() => SoftwareVersion, ref _softwareVersion, value);
			}
		}
		/// <summary>
		/// Bindable field for the comms version number
		/// </summary>
		public string CommsVersion
		{
			get
			{
				return _commsVersion;
			}
			set
			{
				Set(() => CommsVersion, ref _commsVersion, value);
			}
		}

		/// <summary>
		/// Bindable field for the MVVM Light copyright notice
		/// </summary>
		public string MvvmLightAttribution
		{
			get
			{
				return _mvvmLightAttribution;
			}
			set
			{
				Set(() => MvvmLightAttribution, ref _mvvmLightAttribution, value);
			}
		}

		private string _softwareVersion,
					   _commsVersion,
					   _mvvmLightAttribution;
	}
}
