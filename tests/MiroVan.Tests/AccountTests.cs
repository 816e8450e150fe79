/*
 * Drives the account services end to end against the host from ApiHost. It covers password log-in,
 * the saved-account file, who-am-I refreshes, token expiry and refresh, registration and password
 * reset by texted code, and OSS credentials with the server time. Most tests first log in as the
 * teacher through LogIn and then call services from Resolve. Tokens on the server are expired on
 * demand, and the messenger is listened to, so that the failure path can be checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.IServices;
using MiroVan.IServices.Base;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.UserLogin;
using Newtonsoft.Json.Linq;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task LogInLoadsWhoIAmKeepsFiveSavedAccountsAndRejectsAWrongPassword()
        {
            TestHost.Start();
            // The program checks and writes Config\UserLoginInfo.xml (on Linux a name with a backslash in it)
            // and reads it through a file URI (Config/UserLoginInfo.xml): on Windows both are one file.
            var saved = ConfigurationHelper.UserInfoSavePath;
            // Five saved accounts, old1 to old5, with empty passwords, are the starting list that
            // the log-in must update.
            var accounts = new XElement("SystemConfig", Enumerable.Range(1, 5).Select(i => new XElement("UserInfo", new XAttribute("ID", "old" + i),
                new XAttribute("IsAutoLogin", false), new XElement("UserName", "1390000000" + i), new XElement("UserPassword")))).ToString();
            File.WriteAllText(saved, accounts);
            // The same text goes to both the backslash name and the path the file URI maps to, so
            // the check and the read see the same list on Linux as well.
            File.WriteAllText(new Uri(saved).LocalPath, accounts);

            var login = await LogIn(Teacher, TeacherPassword);
            // The file is written after the log-in returns, so the test polls for up to 50 × 100
            // ms until the new ID, t1, appears in it as ID="t1".
            for (var i = 0; i < 50 && !File.ReadAllText(saved).Contains("\"t1\""); i++) await Task.Delay(100);
            var ids = XElement.Parse(File.ReadAllText(saved)).Elements("UserInfo").Select(e => (string)e.Attribute("ID")).ToArray();
            // The files are deleted before the assertion, so a failing check does not leave them
            // behind for later tests.
            File.Delete(saved);
            File.Delete(new Uri(saved).LocalPath);
            // The new account goes first and the list stays at five, so the oldest entry, old5, is
            // dropped.
            Assert.Equal(new[] { "t1", "old1", "old2", "old3", "old4" }, ids);

            var user = new UserInfoProviderBase();
            // A refresh with a token and a service loads the profile for the logged-in teacher.
            var me = await user.RefreshUserInfo(UserAccountType.Teacher, "token", Resolve<IUserService>());
            Assert.True(me.Success, me.Reason);
            Assert.Equal(login.id, user.UserBaseInfo.id);
            Assert.Equal("王老师", user.UserBaseInfo.nickName);
            // A student refresh with no token or service must fail.
            Assert.False((await user.RefreshUserInfo(UserAccountType.Student)).Success);

            var wrong = await Resolve<IUserLoginService>().LoginByUserAccount(new UserLogin { UserName = Teacher, Password = "wrong" }, null);
            Assert.False(wrong.Success);
            Assert.Equal("账号或密码错误", wrong.Reason);
        }

        [Fact]
        public async Task WhoIAmFailsWhenTheAnswerCannotBeRead()
        {
            // The service answers success, but with an array instead of a user object, and the
            // refresh must report failure rather than throw.
            var result = await new UserInfoProviderBase().RefreshUserInfo(UserAccountType.Teacher, "token", new UnreadableUserService());
            Assert.False(result.Success);
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedOnceAndARefusedRefreshAsksToLogInAgain()
        {
            await LogIn(Teacher, TeacherPassword);
            var baseService = Resolve<IBaseService>();
            // false lets the token refresh succeed, so the next call is retried and succeeds after
            // one refresh.
            Server.ExpireTokens(false);
            var time = await baseService.GetServerCurrentTime();
            Assert.True(time.Success, time.Reason);

            string message = null;
            // Token failures are announced through the messenger, and this captures the text. The
            // handler is unregistered before the assertions so that it does not outlive the test.
            Messenger.Default.Register<string>(this, ConfigurationHelper.TokenExceptionHandler, m => message = m);
            Server.ExpireTokens(true);
            var refused = await baseService.GetServerCurrentTime();
            Messenger.Default.Unregister(this);
            Assert.False(refused.Success);
            Assert.Equal("登录状态过期，或被踢下线，请重新登录", refused.Reason);
            Assert.Equal(refused.Reason, message);
        }

        [Fact]
        public async Task RegisterAndResetThePasswordWithTheCodeTheServerSent()
        {
            await LogIn(Teacher, TeacherPassword);
            var baseService = Resolve<IBaseService>();
            var userService = Resolve<IUserService>();
            const string phone = "13912345678";
            var code = await baseService.SendRegisterMsg(phone);
            Assert.True(code.Success, code.Reason);
            // The passwords differ here, so registration must fail even with the right code.
            var register = new UserRegister { Account = phone, Password = "secret1", ComfirePwd = "secret2", ValidateCode = code.Result };
            Assert.False((await userService.UserRegister(register)).Success);
            register.ComfirePwd = "secret1";
            // The passwords now match but the code is wrong, so registration fails again.
            register.ValidateCode = "000000";
            Assert.False((await userService.UserRegister(register)).Success);
            register.ValidateCode = code.Result;
            Assert.True((await userService.UserRegister(register)).Success);
            await LogIn(phone, "secret1");

            var reset = await baseService.SendModifyPwdsMsg(phone);
            Assert.True(reset.Success, reset.Reason);
            var forgot = new UserForgetPwd { Account = phone, Password = "secret3", ValidateCode = reset.Result };
            Assert.True((await userService.UserForgetPwd(forgot)).Success);
            await LogIn(phone, "secret3");
            // The code has already been used for a reset, so sending the same request again must
            // fail.
            Assert.False((await userService.UserForgetPwd(forgot)).Success);
        }

        [Fact]
        public async Task OssCredentialsAndTheServerTime()
        {
            await LogIn(Teacher, TeacherPassword);
            var baseService = Resolve<IBaseService>();
            var oss = await baseService.AliOssAauth("mirovan-files");
            Assert.True(oss.Success, oss.Reason);
            // The credentials must be temporary STS ones, with a non-empty security token.
            Assert.StartsWith("STS.", oss.Result.AccessKeyId);
            Assert.NotEmpty(oss.Result.SecurityToken);
            var time = await baseService.GetServerCurrentTime();
            // TimeDiff is the gap between local and server time, and it must be under a minute
            // since both run on the same machine.
            Assert.True(Math.Abs(time.Result.TimeDiff.TotalMinutes) < 1);
        }

        private class UnreadableUserService : IUserService
        {
            /// <summary>
            /// A successful answer whose body is a JArray, which the who-am-I parsing cannot read
            /// as a user.
            /// </summary>
            public Task<BllResponseDataModel<JToken>> GetUserBaseInfoByAccessToken() =>
                Task.FromResult(new BllResponseDataModel<JToken> { Success = true, Result = new JArray() });

            public Task<BllResponseDataModel<object>> UserRegister(UserRegister userRegister) => throw new NotSupportedException();

            public Task<BllResponseDataModel<object>> UserForgetPwd(UserForgetPwd userForgetPwd) => throw new NotSupportedException();
        }
    }
}
