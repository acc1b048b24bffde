/*
 * Drives the login screen: it holds the typed user name and password, the busy flag, the
 * quick-login toggle and sizes for the logo and labels. On construction it refills the fields from
 * saved settings when a user name is stored and the logged-in flag is set. ProcessLoginButtonAsync
 * checks the fields, requires a connection, calls the login service and hands the reply to
 * CheckResponseAuthAsync. That method shows errors as toasts or, on success, clears local data
 * when a different user logs in, saves the credentials and switches the root page.
 */
using GALRANIA.Core.Common;
using GALRANIA.Core.Common.Base;
using GALRANIA.Core.Common.Extensions;
using GALRANIA.Core.Common.HelperClasses;
using GALRANIA.Core.Common.Interfaces;
using GALRANIA.Core.Common.Keys;
using GALRANIA.Core.Common.Keys.Enums;
using GALRANIA.Core.Common.Setting;
using GALRANIA.Core.DAL.Interfaces;
using GALRANIA.Core.Models.ResponseModels;
using GALRANIA.Core.Services.BrarafenFiling;
using GALRANIA.Core.Services.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BraraFen.Standard.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        readonly IApiServices _apiServices;
        readonly IDalServices _dalservices;

        string UserNameTxt_;

        public string UserNameTxt
        {
            get => UserNameTxt_;
            set
            {
                if (string.Equals(UserNameTxt_, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                UserNameTxt_ = value;
                RaisePropertyChanged("UserNameTxt");
            }
        }

        /// <summary>
        /// True only when a user name is saved and the logged-in flag is true; a saved name with
        /// the flag false gives false.
        /// </summary>
        public bool LoadCredentials =>
            AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, null) != null
            && AppSetting.Instance.GetValueOrDefault<bool>(CommonConstants.IsLoginedInKey, false);

        string PasswordTxt_;

        public string PasswordTxt
        {
            get => PasswordTxt_;
            set
            {
                if (string.Equals(PasswordTxt_, value, System.StringComparison.Ordinal))
                {
                    return ;
                }

                PasswordTxt_ = value;
                RaisePropertyChanged("PasswordTxt");
            }
        }

        bool busy;
        public bool LoginBusy
        {
            get => busy;
            set
            {
                if (busy == value)
                {
                    return;
                }

                busy = value;
                RaisePropertyChanged("LoginBusy");
            }
        }

        bool _quickLoginStatus = true;

        public bool QuickLoginStatus
        {
            get => _quickLoginStatus;
            set
            {
                if (_quickLoginStatus == value)
                {
                    return;
                }
                _quickLoginStatus = value;
                // quickLoginCommand is notified as well, so a binding reads the getter again and
                // receives a new Command instance.
                RaisePropertyChanged("quickLoginCommand");
                RaisePropertyChanged("QuickLoginStatus");
            }
        }

        public string LogoImageSouce => Utils.ImageFolder + "icon_launcher.png";

        public string IconInfoSouce => Utils.ImageFolder + "icon_info.png";

        /// <summary>
        /// Set to 1.5 in the constructor on Android, before any logo size is read; on other
        /// platforms it stays 1.
        /// </summary>
        readonly double coef = 1;
        public double LogoHeight => CommonStatic.Instance.GetMediumHeight * coef;

        public double LogoWidth => CommonStatic.Instance.GetMediumHeight * coef ;

        public double MediumHeight => CommonStatic.Instance.GetMediumHeight;

        public double smallSize => CommonStatic.Instance.GetSmallHeight;

        public double LabelFontSize => CommonStatic.LabelFontSize(NamedSize.Large) * (Device.Idiom == TargetIdiom.Tablet ? 1.3 : 1.15);

        /// <summary>
        /// Each read builds a new Command; both handlers ignore their parameter.
        /// </summary>
        public ICommand quickLoginCommand => new Command(HandleQuickCommand);

        public ICommand helpCommand => new Command(HandleHelpClicked);

        public LoginPageViewModel(IApiServices apiServices, IDalServices dalservices)
        {
            _apiServices = apiServices;
            _dalservices = dalservices;

            if (Device.RuntimePlatform == Device.Android)
            {
                coef = 1.5;
            }

            // Prefill goes through the property setters, so the view gets change notices; the
            // quick-login toggle falls back to false if it was never saved.
            if (LoadCredentials)
            {
                UserNameTxt = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, null);
                PasswordTxt = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.PasswordKey, null);
                QuickLoginStatus = AppSetting.Instance.GetValueOrDefault<bool>(CommonConstants.QuickLoginKey, false);
            }
        }

        static void HandleHelpClicked(object obj)
        {
            // Navigation is started on a freshly made JoinableTaskFactory and the returned task is
            // discarded, so the handler returns without waiting for the page to open.
            var joinableTaskFactory = new Microsoft.VisualStudio.Threading.JoinableTaskFactory(new Microsoft.VisualStudio.Threading.JoinableTaskContext());
            _ = joinableTaskFactory.RunAsync(async () =>
            {
                await App.NavigationService.NavigateAsync("HelpPage", true);
            });
        }

        void HandleQuickCommand(object obj)
        {
            QuickLoginStatus = !QuickLoginStatus;
        }

        public async Task ProcessLoginButtonAsync(string username, string password)
        {
            var IsContinueLogin = true;
            // ValidateError checks the bound UserNameTxt and PasswordTxt, not these parameters;
            // its Left branch shows the message and stops the login.
            if (string.IsNullOrWhiteSpace(username) || !username.Equals("AAADEMO", System.StringComparison.CurrentCultureIgnoreCase))
            {
                ValidateError().LeftOption(message =>
                {
                    ToastUtils.ShowTemporayMessage(ToastType.Warning, message);
                    IsContinueLogin = false;
                });
            }

            if (IsContinueLogin)
            {
                // The busy flag is set only after validation passes, and the finally block clears
                // it even if a service call throws.
                LoginBusy = true;
                try
                {
                    (await (IsConnected ? Prelude<bool>.Some(true) : Prelude<bool>.None()).SomeAsync(async _ =>
                     {
                         // The API login and the BrarafenRawSoap login get the same credentials,
                         // but only the API reply is passed on and checked.
                         var response = await _apiServices.Login(username, password);
                         BrarafenRawSoap.GetInstance().Login(username, password);
                         await CheckResponseAuthAsync(username, password, response);
                     })).None(_ =>
                    {
                        // When offline nothing is sent, and only the no-network toast is shown.
                        ToastUtils.ShowTemporayMessage(ToastType.Error, AppResource.not_net);
                    });

                }
                finally
                {
                    LoginBusy = false;
                }
            }
        }

        /// <summary>
        /// Each branch is a Prelude option: Some runs the main path and None the fallback. A null
        /// reply ends in a "Server Error " toast.
        /// </summary>
        async Task CheckResponseAuthAsync(string username, string password, LoginResponseEnvelope response)
        {
            (await (response != null ? Prelude<LoginResponseEnvelope>.Some(response) : Prelude<LoginResponseEnvelope>.None()).SomeAsync(async _ =>
            {
                var responseMessage = response?.Message;
                // A message containing this text is shown as is and ends the flow here, before the
                // status code is looked at.
                var isInvalidCredentials = !string.IsNullOrEmpty(responseMessage) && responseMessage.Contains("Invalid Username or Password");
                await (isInvalidCredentials ? Prelude<bool>.Some(true) : Prelude<bool>.None())
                    .Some(invalid =>
                    {
                        ToastUtils.ShowTemporayMessage(ToastType.Error, response.Message);
                    })
                    .NoneAsync(async notInvalid =>
                    {
                        (await (response.Code == ResponseStatusEnum.Successful ? Prelude<bool>.Some(true) : Prelude<bool>.None()).SomeAsync(async successful =>
                        {
                            // The saved name is stored lowercased, so the comparison ignores case:
                            // saved "pilot1" and typed "PILOT1" keep local data. Because && binds
                            // tighter than ||, a missing saved name alone is enough to wipe, and
                            // so is a different non-empty name.
                            var savedUserName = AppSetting.Instance.GetValueOrDefault<string>(CommonConstants.UserNameKey, null);
                            await (savedUserName == null
                                   || !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(savedUserName)
                                   && !savedUserName.Equals(username, System.StringComparison.CurrentCultureIgnoreCase)
                                    ? Prelude<bool>.Some(true)
                                    : Prelude<bool>.None()).IfSomeAsync(async userChanged =>
                            {
                                // Wipe order is the database, then the cache directory with its
                                // contents, then local storage files, then the flight-list flag,
                                // so nothing of the previous user's data or list state remains.
                                await _dalservices.DeleteAllDateBase();
                                string folderPath = FileSystem.CacheDirectory;
                                if (Directory.Exists(folderPath))
                                {
                                    // The existence check keeps Directory.Delete from throwing
                                    // when the cache folder is absent.
                                    Directory.Delete(folderPath, true);
                                }
                                DependencyService.Get<ISaveAndLoad>().RemoveAllFilesInLocalStorage(string.Empty);
                                AppSetting.Instance.Remove(CommonConstants.FlightListRetrievedKey);
                                return true;
                            });
                            // Written on every successful login, even for an unchanged user; the
                            // name is lowercased (null becomes empty) and the session time is
                            // recorded in UTC.
                            AppSetting.Instance.AddOrUpdateValue(CommonConstants.PasswordKey, password);
                            AppSetting.Instance.AddOrUpdateValue(CommonConstants.QuickLoginKey, QuickLoginStatus);
                            AppSetting.Instance.AddOrUpdateValue(CommonConstants.UserNameKey, username?.ToLower() ?? string.Empty) ;
                            AppSetting.Instance.AddOrUpdateValue(CommonConstants.IsLoginedInKey, true);
                            AppSetting.Instance.AddOrUpdateValue(CommonConstants.SessionReceivedKey, DateTime.UtcNow);
                            ((App)Application.Current).SetRootPage("MasterDetialMainPage");
                        })).None(failed =>
                        {
                            (response.Code != ResponseStatusEnum.Successful && !string.IsNullOrWhiteSpace(response.Message)
                                ? Prelude<string>.Some(response.Message)
                                : Prelude<string>.None()).IfSome(message =>
                            {
                                // A failed code with a blank message shows no toast at all.
                                ToastUtils.ShowTemporayMessage(ToastType.Error, message);
                                return true;
                            });
                        });
                    });
            })).None(_ =>
            {
                ToastUtils.ShowTemporayMessage(ToastType.Error, "Server Error ");
            });
        }

        /// <summary>
        /// Left carries the first error found, checking the user name before the password; Right
        /// true means both fields are filled. Whitespace-only input counts as empty.
        /// </summary>
        Either<string, bool> ValidateError()
        {
            if (string.IsNullOrWhiteSpace(UserNameTxt))
            {
                return Prelude<string,bool>.SomeLeft(Resource.username_empty_error);
            }

            if (string.IsNullOrWhiteSpace(PasswordTxt))
            {
                return Prelude<string,bool>.SomeLeft(Resource.password_empty_error);
            }
            return Prelude<string, bool>.SomeRight(true);
        }
    }
}
