/*
 * Drives the sign-in screen: it restores the last user and server, validates entered credentials
 * and authenticates on a background thread before moving to the home view. OnLoginBegin and
 * OnLoginTrialBegin start a worker, OnLogin or OnLoginTrial, which posts its outcome through the
 * main-thread invoker to OnLoginEnd or OnLoginTrialEnd. Outcomes travel as a LoginError whose type
 * decides which alert appears, which field is flagged and whether the user session starts. Certain
 * exact usernames are intercepted to create or delete the servers file and toggle debug options
 * instead of signing in.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Threading;
using System.Linq;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Outcome of a sign-in attempt; Validate returns one with LoginErrorType.None and null title
	/// and message on success.
	/// </summary>
	public class LoginError
	{
		public LoginErrorType Type { get; private set; }
		public string Title { get; private set; }
		public string Message { get; private set; }

		public LoginError(LoginErrorType type, string title, string message)
		{
			Type = type;
			Title = title;
			Message = message;
		}

		public bool IsWarning
		{
			// Both checks rely on the numeric order of LoginErrorType values rather than exact
			// matches, so reordering that enum changes which outcomes count as warnings or errors.
			get { return (Type >= LoginErrorType.Warning); }
		}

		public bool IsError
		{
			get { return (Type >= LoginErrorType.Error); }
		}
	}

	public class LoginViewModel : ViewModelBaseEx
	{
		private bool _rememberMe;

		private RelayCommand _loginCommand;

		private RelayCommand _trialCommand;

		private string _username = string.Empty;

		private string _password = string.Empty;

		private readonly ObservableCollection<string> _serverList = new ObservableCollection<string>();
		private string _serverListSelectedItem = string.Empty;
		private bool _usernameInError;
		private bool _passwordInError;

		private string _progressDialogText;

		private bool _isServerListAvailable;

		static readonly string TrialUsername = "demo.user@mail.example";

		static readonly string TrialPassword = "TRIAL_PASSWORD_PLACEHOLDER";

		public LoginViewModel() : base("LoginView")
		{
		}

		public override void Initialize(object data)
		{
			// Clear existing data.
			Username = string.Empty;
			Password = string.Empty;
			RememberMe = false;
			UpdateServerList();
			// Goes through the property, so the server path is written back to settings only when
			// it differs from the current value.
			ServerListSelectedItem = SettingsManager.Instance.ServerPath;

			// Login from last time
			string lastUserName = SettingsManager.Instance.LastEnteredUserName;
			bool loadLastUser = SettingsManager.Instance.LoadLastUser;
			// The stored user and its remember flag are restored unless the name is the trial
			// account, compared case-insensitively, so a trial sign-in never pre-fills the form.
			if ( lastUserName.ToLower().CompareTo(TrialUsername.ToLower()) != 0)
			{
				Username = lastUserName;
				RememberMe = loadLastUser;
			}
			
		}

		public string ServerHintLabel
		{
			get { return TerraFlexStrings.Server; }
		}

		public string EmailHintLabel
		{
			get { return TerraFlexStrings.Email; }
		}

		public string PasswordHintLabel
		{
			get{ return TerraFlexStrings.Password; }
		}

		public string RememberMeLabel
		{
			get { return TerraFlexStrings.RememberMe; }
		}

		public string TryItLabel
		{
			get { return TerraFlexStrings.TryIt; }
		}

		public string SignInLabel
		{
			get { return TerraFlexStrings.SignIn; }
		}

		public string SignInInstructionsLabel
		{
			get { return TerraFlexStrings.SignInInstructions; }
		}

		public Action NavigateHome { get; set; }

		public RelayCommand LoginCommand
		{
			get
			{
				return _loginCommand ?? (_loginCommand = new RelayCommand(OnLoginBegin));
			}
		}

		public RelayCommand TrialCommand
		{
			get
			{
				return _trialCommand ?? (_trialCommand = new RelayCommand(OnLoginTrialBegin));
			}
		}

		public string ProgressDialogText
		{
			get
			{
				return _progressDialogText;
			}
			set
			{
				Set(() => ProgressDialogText, ref _progressDialogText, value);
			}
		}

		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				Set(() => Username, ref _username, value);
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				Set(() => Password, ref _password, value);
			}
		}

		public bool RememberMe
		{
			get
			{
				return _rememberMe;
			}
			set
			{
				Set(() => RememberMe, ref _rememberMe, value);
			}
		}

		public bool IsServerListAvailable
		{
			get
			{
				return _isServerListAvailable;
			}
			set
			{
				Set(() => IsServerListAvailable, ref _isServerListAvailable, value);
			}
		}

		public ObservableCollection<string> ServerList
		{
			get { return _serverList; }
		}

		public string ServerListSelectedItem
		{
			get
			{
				return _serverListSelectedItem;
			}
			set
			{
				// Set reports whether the value changed, so the server path is persisted only on a
				// real change.
				if (Set(() => ServerListSelectedItem, ref _serverListSelectedItem, value))
				{
					SettingsManager.Instance.ServerPath = value;
				}
			}
		}

		/// <summary>
		/// Typed into the username field, these exact strings are handled by CheckForSecretOptions
		/// instead of signing in.
		/// </summary>
		static readonly string ChooseAServerOption = "choose a server";

		static readonly string DebugCreationOption = "dEbug_!";

		static readonly string DebugRemovalOption = "dEbug_! off";

		public bool IsTrialModeEnabled
		{
			get
			{
				// Backed by the settings store rather than a field, so the value outlasts this
				// view model; the notification is raised by hand in the setter.
				return SettingsManager.Instance.TrialModeEnabled;
			}

			set
			{
				SettingsManager.Instance.TrialModeEnabled = value;
	            RaisePropertyChanged(() => this.IsTrialModeEnabled);
			}
		}

		public bool UsernameInError
		{
			get { return _usernameInError;}
			set { Set(() => UsernameInError, ref _usernameInError, value);}
		}

		public bool PasswordInError
		{
			get { return _passwordInError;}
			set { Set(() => PasswordInError, ref _passwordInError, value);}
		}

        public void OnLoginBegin()
		{
			// Field error flags are cleared before each attempt so an earlier failure's highlight
			// does not linger.
			UsernameInError = false;
			PasswordInError = false;

			if (CheckForSecretOptions())
			{
				return;
			}

			LoginError error;

			// Credentials are saved only when both fields are filled, yet the worker starts either
			// way; OnLogin validates again and reports the missing field through OnLoginEnd.
			if (Validate(Username, Password, out error))
			{
				Save(Username, Password, RememberMe);
			}

			Thread LoginThread = new Thread(OnLogin);
			LoginThread.Start();
			// When this runs on the main thread, the worker's queued reset of this text cannot run
			// before this assignment finishes.
			ProgressDialogText = TerraFlexStrings.SigningInEllipsis;
		}

        public void OnLoginTrialBegin()
		{
			if (CheckForSecretOptions())
			{
				return;
			}

			// The visible fields are cleared so the trial credentials never appear in the form,
			// and RememberMe is already false when Save runs.
			Username = string.Empty;
			Password = string.Empty;
			RememberMe = false;

			LoginError error;

			if (Validate( TrialUsername.ToLower(), TrialPassword, out error))
			{
				Save(TrialUsername.ToLower(), TrialPassword, RememberMe);
			}

			string message = TerraFlexStrings.TrialModeExplanation;

			// The worker starts only in the alert's callback, after the trial explanation is
			// shown.
			AlertService.Show(TerraFlexStrings.TrialMode, message, () => 
			{
					Thread TrialThread = new Thread(OnLoginTrial);
					TrialThread.Start();

					ProgressDialogText = TerraFlexStrings.PleaseWaitEllipsis;
			});
		}

		void OnLogin()
		{
			// Runs on a worker thread. Validate always assigns error and AuthenticateUser
			// overwrites it with the outcome; any exception becomes a generic Unauthorized error
			// after its message is logged.
			LoginError error;

			try
			{
				if (Validate(Username, Password, out error))
				{
					ApplicationController.Instance.AuthenticateUser(Username, Password, out error);
				}
			}
			catch (Exception ex)
			{
				Log.Instance.ErrorFormat("Unexpected exception occurred in LoginTask: '{0}'.", ex.Message);
				error = new LoginError(LoginErrorType.Unauthorized, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.ErrorOccurredDuringSignIn);
			}

			// State changes and alerts go back to the main thread, and the progress text is
			// cleared before any alert appears.
			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
			{
				ProgressDialogText = null;
				OnLoginEnd(error);
			});
		}

		void OnLoginEnd(LoginError error)
		{
			// IsError is tested first, so the warning branch only sees types below Error.
			if (error.IsError)
			{
				switch (error.Type)
				{
					case LoginErrorType.Username:
					{
						// The field is flagged in the alert's callback, so the highlight appears
						// after the message.
						AlertService.Show(error.Title, error.Message, () =>
						{
							UsernameInError = true;
						});
						break;
					}
					case LoginErrorType.Password:
					{
						AlertService.Show(error.Title, error.Message, () =>
						{
							PasswordInError = true;
						});
						break;
					}
					default:
					{
						AlertService.Show(error.Title, error.Message);
						break;
					}
				}
			}
			else
			{
				if (error.IsWarning)
				{
					// A warning still signs in, but only once its alert's callback runs.
					AlertService.Show(error.Title, error.Message, () => LoginSucceeded(false));
				}
				else
				{
					LoginSucceeded(false);
				}
			}
		}


		/// <summary>
		/// Mirrors OnLogin with the fixed trial credentials, passing the username as declared
		/// rather than lowercased as OnLoginTrialBegin saves it.
		/// </summary>
		void OnLoginTrial()
		{
			LoginError error;

			try
			{
				if (Validate( TrialUsername, TrialPassword, out error))
				{
					ApplicationController.Instance.AuthenticateUser( TrialUsername, TrialPassword, out error);
				}
			}
			catch (Exception ex)
			{
				Log.Instance.ErrorFormat("Unexpected exception occurred in LoginTaskTrial: '{0}'.", ex.Message);
				error = new LoginError(LoginErrorType.Unauthorized, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.ErrorOccurredDuringSignIn);
			}

			Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
			{
				ProgressDialogText = null;
				OnLoginTrialEnd(error);
			});
		}

		void OnLoginTrialEnd(LoginError error)
		{
			if (error.IsError)
			{
				// Every failure type gets the same generic message; the returned title and message
				// are not shown.
				AlertService.Show(TerraFlexStrings.FailedToSignIn, TerraFlexStrings.ErrorOccurredDuringSignIn);
			}
			else
			{
				LoginSucceeded(true);
			}
		}

		void LoginSucceeded(bool isTrialMode)
		{
			// The trial flag is stored before the user session starts and before navigation.
			IsTrialModeEnabled = isTrialMode;
			ApplicationController.Instance.StartUserSession();

			ShowHome();
		}

		bool Validate(string userName, string password, out LoginError error)
		{
			// Username is checked first, so with both fields empty only the username error is
			// reported.
			if (string.IsNullOrEmpty(userName))
			{
				error = new LoginError(LoginErrorType.Username, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.PleaseEnterValidEmailAddress);
				return false;
			}

			if (string.IsNullOrEmpty(password))
			{
				error = new LoginError(LoginErrorType.Password, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.PleaseEnterPassword);
				return false;
			}

			error = new LoginError(LoginErrorType.None, null, null);
			return true;
		}

		void Save(string userName, string password, bool rememberMe)
		{
			SettingsManager.Instance.LastEnteredUserName = userName;
			// An empty password is stored as an empty string rather than encrypted.
			SettingsManager.Instance.LastEnteredPasswordEncrypted = (!string.IsNullOrEmpty(password)) ? StringEncryptor.EncryptString(password) : string.Empty;
			SettingsManager.Instance.LoadLastUser = rememberMe;
		}

		bool CheckForSecretOptions()
		{
			bool optionChecked = false;

			// Matches are exact and case-sensitive; the removal string begins with the creation
			// string, but == still tells them apart.
			if (Username == ChooseAServerOption)
			{
				// Show list of servers
				Servers.CreateServersFile();
				optionChecked = true;
			}
			else if (Username == DebugCreationOption)
			{
				Servers.CreateServersFile();
				SettingsManager.Instance.DebugOptionsEnabled = true;
				optionChecked = true;
			}
			else if (Username == DebugRemovalOption)
			{
				Servers.DeleteServersFile();
				SettingsManager.Instance.DebugOptionsEnabled = false;
				optionChecked = true;
			}

			// We don't want to login so if we found a special option then stop here
			if (optionChecked)
			{
				// Servers file may have been deleted so update handle the change.
				UpdateServerList();
				// Clearing the username keeps the reserved string from being submitted again on
				// the next attempt.
				Username = string.Empty;
			}

			return optionChecked;
		}

		void ShowHome()
		{
			// NavigateHome lets the host replace the default navigation to the home view.
			if (NavigateHome != null)
			{
				NavigateHome();
			}
			else
			{
				ViewNavigator.ShowHome();
			}
		}

		void UpdateServerList()
		{
			_serverList.Clear();

			// With no servers file the list stays empty and IsServerListAvailable turns false.
			IsServerListAvailable = Servers.ServersFileExists;

			if (IsServerListAvailable)
			{
				// ToArray takes a snapshot before the entries are copied.
				foreach (string item in Servers.ServerList.ToArray())
				{
					_serverList.Add(item);
				}
			}
			RaisePropertyChanged(() => ServerList);
		}
	}
}
