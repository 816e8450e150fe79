/*
 * Runs the login form. It loads saved accounts from the XML file and fills in the password and
 * options when a saved name is chosen. On login it validates the form, calls the login service,
 * then refreshes the user profile with the returned account type and access token. ErrorInfo
 * collects both validation errors and service reasons. Only after both calls succeed does it set
 * CurrentUser and announce the account type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices;
using MiroVan.IServices.User;
using MiroVan.Model.UserLogin;
using MiroVan.Services.Http;

namespace MiroVan.ViewModel
{
    /// <summary>
    /// 登录ViewModel：成功后设置当前用户，并在TokenWhenLoginSuccess上发送账号类型（TransmissionData），由登录窗口打开对应主窗口
    /// </summary>
    public class UserLoginViewModel : ViewModelBase
    {
        private readonly IUserLoginService _userLoginBll;
        private readonly IUserService _userBll;

        private string _errorInfo;
        public string ErrorInfo
        {
            get { return _errorInfo; }
            set
            {
                _errorInfo = value;
                RaisePropertyChanged(() => ErrorInfo);
            }
        }

        public UserLogin UserLogin { get; set; }

        /// <summary>
        /// Config\UserLoginInfo.xml中保存的账号，最近登录的在前
        /// </summary>
        public List<UserLogin> SavedAccounts { get; set; }

        public ICommand LoginCommand { get; set; }

        public UserLoginViewModel()
        {
            _userLoginBll = IocManager.Current.Resolve<IUserLoginService>();
            _userBll = IocManager.Current.Resolve<IUserService>();
            SavedAccounts = ReadSavedAccounts();
            UserLogin = new UserLogin();
            //选择或输入已保存的账号时，带出其密码与登录选项
            UserLogin.OnPropertyChanged += (sender, name) =>
            {
                // Runs on every property change; only a UserName that matches a saved account
                // fills in its password and options.
                var saved = SavedAccounts.FirstOrDefault(s => s.UserName == UserLogin.UserName);
                if (name != "UserName" || saved == null) return;
                UserLogin.Password = saved.Password;
                UserLogin.IsSavePwd = saved.IsSavePwd;
                UserLogin.IsAutoLogin = saved.IsAutoLogin;
            };
            //表单校验的错误（ValidateAll时发出）与服务端的原因一样显示在ErrorInfo
            UserLogin.PropertyChanged += (sender, args) =>
            {
                // The indexer gives that property's error text; a non-empty one replaces
                // ErrorInfo, and an empty one leaves it unchanged.
                var error = UserLogin[args.PropertyName];
                if (!string.IsNullOrEmpty(error)) ErrorInfo = error;
            };
            // Set after both handlers are attached, so preselecting the first saved account also
            // fills in its saved password.
            UserLogin.UserName = SavedAccounts.FirstOrDefault()?.UserName;
            LoginCommand = new RelayCommand(async () => await Login());
        }

        public async Task Login()
        {
            // Cleared first so an old message does not outlive a new attempt.
            ErrorInfo = string.Empty;
            if (!UserLogin.ValidateAll()) return;
            var login = await _userLoginBll.LoginByUserAccount(UserLogin, null);
            if (!login.Success)
            {
                ErrorInfo = login.Reason;
                return;
            }
            // The access token is read from HttpClientContainer after the login call succeeds.
            var user = new UserInfoProviderBase(login.Result.type, HttpClientContainer.AuthorizationModel.access_token, _userBll);
            var userInfo = await user.RefreshUserInfo(login.Result.type);
            if (!userInfo.Success)
            {
                ErrorInfo = userInfo.Reason;
                return;
            }
            // Set only when login and profile refresh both succeed; any failure leaves the
            // previous user in place and shows the reason.
            UserInfoProviderBase.CurrentUser = user;
            Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = user.UserType }, ConfigurationHelper.TokenWhenLoginSuccess);
        }

        private static List<UserLogin> ReadSavedAccounts()
        {
            var list = new List<UserLogin>();
            var path = ConfigurationHelper.UserInfoSavePath;
            // No file means no saved accounts.
            if (!File.Exists(path)) return list;
            var doc = new XmlDocument();
            using (var stream = File.OpenRead(path))
            {
                doc.Load(stream);
            }
            // One account per /SystemConfig/UserInfo element, in file order.
            foreach (XmlElement node in doc.SelectNodes("/SystemConfig/UserInfo"))
            {
                // A missing or empty password stays as read and marks the account as not saving
                // its password; otherwise it is DES-decrypted.
                var password = node.SelectSingleNode("UserPassword")?.InnerText;
                // IsAutoLogin is true only when the attribute text is "True"; a missing attribute
                // reads as empty and gives false.
                list.Add(new UserLogin
                {
                    UserName = node.SelectSingleNode("UserName")?.InnerText,
                    Password = string.IsNullOrEmpty(password) ? password : Utils.DesDecrypt(password, ConfigurationHelper.UserPwdDesEncryptKey),
                    IsSavePwd = !string.IsNullOrEmpty(password),
                    IsAutoLogin = node.GetAttribute("IsAutoLogin") == bool.TrueString
                });
            }
            return list;
        }
    }
}
