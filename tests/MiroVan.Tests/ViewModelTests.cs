/*
 * Exercises the registration, forgotten-password and live start-up view models. Run executes a
 * command that reports through the messenger: it listens on the command's progress token, ignores
 * Start reports and returns the first later report, waiting up to ten seconds. Until polls a
 * condition every 100 ms, about ten seconds in all, before asserting it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Base;
using MiroVan.IServices.User;
using MiroVan.Model.UserLogin;
using MiroVan.ViewModel;
using MiroVan.ViewModel.NimLiveRoom;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class ViewModelTests
    {
        /// <summary>
        /// Polls at most 100 times, then asserts once more, so a timeout fails the test instead of
        /// falling through.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
            Assert.True(condition());
        }

        /// <summary>Runs a command that reports through WrapperWithProgress and returns its last report.</summary>
        private static async Task<MessengerTransmissionModel> Run(ICommand command, string token)
        {
            // TrySetResult keeps the first report that is not Start; any later report is ignored.
            var done = new TaskCompletionSource<MessengerTransmissionModel>();
            // A fresh receiver object lets Unregister remove just this registration.
            var receiver = new object();
            Messenger.Default.Register<MessengerTransmissionModel>(receiver, token, m => { if (m.ProgressState != ProgressState.Start) done.TrySetResult(m); });
            command.Execute(null);
            // WhenAny caps the wait at ten seconds; the IsCompleted assert then turns a timeout
            // into a failure instead of a hang.
            await Task.WhenAny(done.Task, Task.Delay(10000));
            Messenger.Default.Unregister(receiver);
            Assert.True(done.Task.IsCompleted);
            return done.Task.Result;
        }

        [Fact]
        public async Task RegisterSendsTheCodeStartsTheCountdownAndRegistersButReportsAnEmptyPhoneOrAWrongCode()
        {
            await LogIn(Teacher, TeacherPassword);
            var vm = new UserRegisterViewModel();
            var errors = new List<string>();
            // Reading the indexer for each changed property collects the validation errors, so the
            // list shows which checks fired.
            vm.UserRegister.PropertyChanged += (s, e) => { var error = vm.UserRegister[e.PropertyName]; if (error != null) errors.Add(error); };
            vm.SendMsgCommand.Execute(null);
            // With an empty phone number, SendMsg raises only this one error, stores no code and
            // leaves the send button enabled.
            Assert.Equal(new[] { "不能为空" }, errors);
            Assert.Null(vm.UserRegister.ValidateCode);
            Assert.True(vm.IsSendMsgEnabled);

            const string phone = "13912340001";
            vm.UserRegister.Account = phone;
            vm.UserRegister.Password = vm.UserRegister.ComfirePwd = "secret1";
            vm.SendMsgCommand.Execute(null);
            // The button turns off once the code request has gone out; only then is ValidateCode
            // read.
            await Until(() => !vm.IsSendMsgEnabled);
            var code = vm.UserRegister.ValidateCode;
            // A wrong code is tried first, and registration must fail with that message before the
            // real code is put back.
            vm.UserRegister.ValidateCode = "000000";
            var wrong = await Run(vm.RegisterCommand, ConfigurationHelper.TokenRegisterProgress);
            Assert.False(wrong.ResultState);
            Assert.Equal("验证码错误", wrong.ShowMessage);

            vm.UserRegister.ValidateCode = code;
            Assert.True((await Run(vm.RegisterCommand, ConfigurationHelper.TokenRegisterProgress)).ResultState);
            // Logging in with the new phone number and password proves the account exists.
            await LogIn(phone, "secret1");
        }

        [Fact]
        public async Task ForgotPasswordSendsTheCodeAndResetsThePasswordWhichThenLogsIn()
        {
            await LogIn(Teacher, TeacherPassword);
            const string phone = "13912340002";
            // The account is created straight through the services, so only the password reset
            // goes through the view model.
            var code = await Resolve<IBaseService>().SendRegisterMsg(phone);
            Assert.True((await Resolve<IUserService>().UserRegister(new UserRegister { Account = phone, Password = "secret1", ComfirePwd = "secret1", ValidateCode = code.Result })).Success);
            var vm = new UserForgetPwdViewModel();
            vm.UserInfo.Account = phone;
            vm.UserInfo.Password = "secret4";
            // No code is typed in by hand; the reset relies on what SendMsg leaves in the view
            // model.
            vm.SendMsgCommand.Execute(null);
            await Until(() => !vm.IsSendMsgEnabled);
            var reset = await Run(vm.ForgetPwdCommand, ConfigurationHelper.TokenForgetPwdProgress);
            // Passing the message makes a failure show the reported reason.
            Assert.True(reset.ResultState, reset.ShowMessage);
            await LogIn(phone, "secret4");
        }

        [Fact]
        public async Task LiveStartUpLogsInToImLoadsDocumentsAndTheLessonThenReportsSuccess()
        {
            await SignIn(Teacher, TeacherPassword, UserAccountType.Teacher);
            // A document uploaded earlier for this course (a two-page PDF).
            var pdf = Path.Combine(TestHost.WorkDir, "lesson.pdf");
            // Two /Type /Page objects give the file two pages.
            File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Page >> endobj\n2 0 obj << /Type /Page >> endobj\n%%EOF\n");
            var uploaded = new TaskCompletionSource<int>();
            // UploadFile returns FileStartUpload at once; the result code arrives later through
            // the first callback, which the test then awaits.
            Assert.Equal(FileUploadResponseCode.FileStartUpload, await new NimDocumentLibHelper().UploadFile(pdf, "task-1", "k2", "L23", 3,
                (code, url, json, data) => uploaded.TrySetResult(code), (done, total, json, data) => { }));
            Assert.Equal(200, await uploaded.Task);

            var initialized = new TaskCompletionSource<GlobleInitResponseModel>();
            // The handler is attached before Init so the success event cannot be missed.
            LiveGlobalInfoProvider.OnInitSuccessEvent += (s, e) => initialized.TrySetResult(e);
            await LiveGlobalInfoProvider.Init("k2", "初一英语阅读", 1, "L23", TakeClassType.FormalCourse);
            // Assert.Same checks that the init event, and not the ten-second delay, finished
            // first.
            Assert.Same(initialized.Task, await Task.WhenAny(initialized.Task, Task.Delay(10000)));
            var result = await initialized.Task;
            Assert.True(result.Success, result.Reason);
            // IM logs in at the first class entry of the process (another test's user may have entered first).
            Assert.NotNull(NIM.ClientAPI.Account);
            Assert.Equal(new[] { "lesson.pdf" }, LiveGlobalInfoProvider.DocumentList.Select(d => d.TransDocumentInfo.Name));
            Assert.Equal("L23", LiveGlobalInfoProvider.ReadyForClassModel.ChannlName);
            // CourseIndex is 3, the value passed with the upload, not the 1 passed to Init.
            Assert.Equal(3, LiveGlobalInfoProvider.CourseIndex);
        }
    }
}
