using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices;
using MiroVan.IServices.User;
using MiroVan.Model.UserLogin;
using MiroVan.ViewModel.UserControl;
using MiroVanServer;
using Xunit;

namespace MiroVan.Tests
{
    /// <summary>
    /// Starts the program (TestHost) and, once per run, stubs/MiroVanServer in-process on the port of
    /// the RequestBaseUrl setting; then logs in through IUserLoginService as the program does.
    /// </summary>
    public static class ApiHost
    {
        public const string Teacher = "13800000001", TeacherPassword = "teacher123";
        public const string Student = "13800000002", StudentPassword = "student123";
        private static readonly object Gate = new object();

        public static Server Server { get; private set; }

        public static T Resolve<T>() where T : class => IocManager.Current.Resolve<T>();

        public static async Task<UserLoginSuccessInfo> LogIn(string account, string password)
        {
            TestHost.Start();
            lock (Gate)
            {
                if (Server == null)
                {
                    Server = new Server(new Uri(ConfigurationHelper.RequestBaseUrl).Port);
                    Server.Start();
                }
            }
            var result = await Resolve<IUserLoginService>().LoginByUserAccount(new UserLogin { UserName = account, Password = password }, null);
            Assert.True(result.Success, result.Reason);
            return result.Result;
        }

        /// <summary>Logs in and sets the current user as the log-in view model does.</summary>
        public static async Task SignIn(string account, string password, UserAccountType type)
        {
            await LogIn(account, password);
            var user = new UserInfoProviderBase(type, "token", Resolve<IUserService>());
            Assert.True((await user.RefreshUserInfo(type)).Success);
            UserInfoProviderBase.CurrentUser = user;
        }

        /// <summary>
        /// Plays the main window's part: confirms each TokenDeletePopup (its commit runs the sender's
        /// action) and hands on the next message sent on a token.
        /// </summary>
        public static async Task<MessengerTransmissionModel> After(string token, Action action)
        {
            var recipient = new object();
            var message = new TaskCompletionSource<MessengerTransmissionModel>(TaskCreationOptions.RunContinuationsAsynchronously);
            Messenger.Default.Register<MessengerTransmissionModel>(recipient, ConfigurationHelper.TokenDeletePopup,
                m => (m.TransmissionData as InformationPopupViewModel)?.CommitCommand.Execute(null), true);
            Messenger.Default.Register<MessengerTransmissionModel>(recipient, token, m => message.TrySetResult(m), true);
            try
            {
                action();
                Assert.Same(message.Task, await Task.WhenAny(message.Task, Task.Delay(TimeSpan.FromSeconds(10))));
                return message.Task.Result;
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }

        /// <summary>One page of a paged list, through PagingDataProvider as the view models read it.</summary>
        public static async Task<List<T>> Page<T>(IPagingService service, int page, int size, params KeyValuePair<string, string>[] param)
        {
            var result = await new PagingDataProvider<T>(service, param).GetPaingDataAsync(page, size);
            Assert.True(result.Success, result.Reason);
            return result.Result;
        }

        public static KeyValuePair<string, string> P(string key, string value) => new KeyValuePair<string, string>(key, value);
    }
}
