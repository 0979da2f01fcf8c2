/*
 * Drives the sign-in screen, whose fields are first loaded from SettingsManager. The login command
 * checks the fields and, when they are valid, stores the identification, the encrypted password
 * and the remember flag; it then runs authentication on a background thread. That thread checks
 * the fields again, saves the server path, calls AuthenticateDevice and posts the result back to
 * the main thread. There, errors become alerts, while success, or a warning once its alert is
 * dismissed, starts the user session and navigates home. ProgressDialogText holds a message while
 * signing in and is cleared on the main thread when the attempt ends.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;
using System.Linq.Expressions;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FILoginViewModel : ViewModelBaseEx
    {
        private bool _serverPathInError;
        private bool _identificationTextInError;
        private bool _passwordInError;
        private string _progressDialogText;
        private RelayCommand _loginCommand;

        private string _serverPath = string.Empty;
        private string _identificationText = string.Empty;
        private string _password = string.Empty;
        /// <summary>
        /// Defaults to true until Initialize loads the saved choice.
        /// </summary>
        private bool _rememberMe = true;

        public FILoginViewModel()
            : base("FILoginView")
        {

        }

        /// <summary>
        /// Loads the last saved server path, identification text and remember flag; the password
        /// field is not filled here.
        /// </summary>
        public override void Initialize(object data)
        {
            this.ServerPath = SettingsManager.Instance.ServerPath;
            IdentificationText = SettingsManager.Instance.LastIndentificationText;
            this.RememberMe = SettingsManager.Instance.LoadLastUser;
        }

        #region Properties
        public string ServerHintLabel { get { return TerraFlexStrings.FI_ServerAddress; } }
        public string PasswordHintLabel { get { return TerraFlexStrings.FI_ServerPassword; } }
        public string IdentificationTextHintLabel { get { return TerraFlexStrings.FI_NameYourDevice; } }

        /// <summary>
        /// Optional override for where to go after login; when it is null, ShowHome falls back to
        /// ViewNavigator.ShowHome.
        /// </summary>
        public Action NavigateHome { get; set; }

        public RelayCommand LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new RelayCommand(OnLoginBegin));
            }
        }

        /// <summary>
        /// Holds a message while a sign-in is running; OnLogin sets it back to null on the main
        /// thread before handling the result.
        /// </summary>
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

        public string ServerPath
        {
            get
            {
                return _serverPath;
            }
            set
            {
                Set(() => ServerPath, ref _serverPath, value);
            }
        }

        public string IdentificationText
        {
            get
            {
                return _identificationText;
            }
            set
            {
                Set(() => IdentificationText, ref _identificationText, value);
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

        public bool ServerPathInError
        {
            get
            {
                return _serverPathInError;
            }

            set
            {
                Set(() => ServerPathInError, ref _serverPathInError, value);
            }
        }

        public bool IdentificationTextInError
        {
            get
            {
                return _identificationTextInError;
            }

            set
            {
                Set(() => IdentificationTextInError, ref _identificationTextInError, value);
            }
        }

        public bool PasswordInError
        {
            get
            {
                return _passwordInError;
            }

            set
            {
                Set(() => PasswordInError, ref _passwordInError, value);
            }
        }
        #endregion

        #region Login
        /// <summary>
        /// Clears the server and password error flags before each attempt. Settings are saved only
        /// when all three fields are non-empty, but the thread is started either way, so a missing
        /// field reaches the user through OnLogin and OnLoginEnd.
        /// </summary>
        public void OnLoginBegin()
        {
            ServerPathInError = false;
            PasswordInError = false;
            LoginError loginError;

            if (Validate(ServerPath, IdentificationText, Password, out loginError))
            {
                Save(IdentificationText, Password, RememberMe);
            }

            Thread loginThread = new Thread(OnLogin);
            loginThread.Start();
            ProgressDialogText = TerraFlexStrings.SigningInEllipsis;
        }

        /// <summary>
        /// Runs on the worker thread and reads the bound properties directly. loginError is always
        /// assigned: by Validate, by the out parameter of AuthenticateDevice, or by the catch
        /// block, which turns any exception into an Unauthorized error with a generic message.
        /// </summary>
        private void OnLogin()
        {
            LoginError loginError;

            try
            {
                if (Validate(ServerPath, IdentificationText, Password, out loginError))
                {
                    // The server path is stored before authenticating, so it is kept even when
                    // authentication fails.
                    SettingsManager.Instance.ServerPath = ServerPath;
                    ApplicationController.Instance.AuthenticateDevice(Password, IdentificationText, out loginError);
                }
            }
            catch (Exception exception)
            {
                Log.Instance.ErrorFormat("Unexpected exception occurred in LoginTask: '{0}'.", exception.Message);
                loginError = new LoginError(LoginErrorType.Unauthorized, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.FI_UnexpetedSignInFailure);
            }

            // Handling the result changes bound properties and shows alerts, so the work is posted
            // to the main thread.
            Services.Get<IMainThreadInvoker>().BeginInvokeOnMainThread(() =>
            {
                ProgressDialogText = null;
                OnLoginEnd(loginError);
            });
        }

        /// <summary>
        /// Errors are checked first: a password error shows an alert whose callback flags the
        /// password field, and other errors only show an alert. A warning passes LoginSucceeded as
        /// its alert's callback; when there is neither an error nor a warning, login succeeds at
        /// once.
        /// </summary>
        private void OnLoginEnd(LoginError loginError)
        {
            if (loginError.IsError)
            {
                switch (loginError.Type)
                {
                    case LoginErrorType.Password:
                        AlertService.Show(loginError.Title, loginError.Message, () => { PasswordInError = true; });
                        break;

                    default:
                        AlertService.Show(loginError.Title, loginError.Message);
                        break;
                }
            }
            else if (loginError.IsWarning)
            {
                AlertService.Show(loginError.Title, loginError.Message, LoginSucceeded);
            }
            else
            {
                LoginSucceeded();
            }
        }

        private void LoginSucceeded()
        {
            ApplicationController.Instance.StartUserSession();

            ShowHome();
        }

        /// <summary>
        /// Checks the server, then the identification, then the password, and returns the first
        /// failure. Only an empty password gives a Password-type error, which OnLoginEnd uses to
        /// flag that field. Example: with an empty server and an empty password, only the server
        /// message is reported.
        /// </summary>
        private bool Validate(string serverAddress, string identification, string password, out LoginError error)
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                error = new LoginError(LoginErrorType.Username, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.FI_PleaseEnterServerAddress);
                return false;
            }

            if (string.IsNullOrEmpty(identification))
            {
                error = new LoginError(LoginErrorType.Username, TerraFlexStrings.FailedToSignIn, TerraFlexStrings.FI_PleaseEnterIdentity);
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

        private void Save(string identificationText, string password, bool rememberMe)
        {
            SettingsManager.Instance.LastIndentificationText = identificationText;
            // The password is stored encrypted through StringEncryptor, and an empty password is
            // stored as an empty string.
            SettingsManager.Instance.LastEnteredPasswordEncrypted = !string.IsNullOrEmpty(password) ? StringEncryptor.EncryptString(password) : string.Empty;
            SettingsManager.Instance.LoadLastUser = rememberMe;
        }

        private void ShowHome()
        {
            if (NavigateHome != null)
            {
                NavigateHome();
            }
            else
            {
                ViewNavigator.ShowHome();
            }
        }
        #endregion
    }
}
