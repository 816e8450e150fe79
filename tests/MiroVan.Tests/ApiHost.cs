using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices;
using MiroVan.IServices.User;
using MiroVan.Model.UserLogin;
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
