/*
 * Drives the forgotten-password form. SendMsgCommand asks the base service to send a verification
 * code for UserInfo.Account, and ForgetPwdCommand submits the whole UserInfo form to the user
 * service. Each command validates first and returns null to the wrapper instead of calling a
 * service when the check fails. A successful send copies the returned code into
 * UserInfo.ValidateCode and starts a 60-second countdown. The countdown disables the send button
 * and rewrites its caption through the two change-notifying properties, then restores both when it
 * stops.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Base;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.UserLogin;
using MiroVan.Services.Base;
using MiroVan.Services.User;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.Infrastructure.DI;
using System.Windows;

namespace MiroVan.ViewModel
{
    public class UserForgetPwdViewModel:ViewModelBase
    {
        private readonly IBaseService _baseBll;
        private readonly IUserService _userBll;

        /// <summary>
        /// Caption of the send button; the countdown's stop handler writes this same text back.
        /// </summary>
        private string _contentOfSendMsg = "发送验证码";
        public string ContentOfSendMsg
        {
            get
            {
                return _contentOfSendMsg;
            }
            set
            {
                _contentOfSendMsg = value;
                RaisePropertyChanged(() => ContentOfSendMsg);
            }
        }

        /// <summary>
        /// The countdown's start handler sets this to false and its stop handler sets it back to
        /// true, so it is false for the whole 60 seconds.
        /// </summary>
        private bool _isSendMsgEnabled = true;
        public bool IsSendMsgEnabled
        {
            get
            {
                return _isSendMsgEnabled;
            }
            set
            {
                _isSendMsgEnabled = value;
                RaisePropertyChanged(() => IsSendMsgEnabled);
            }
        }

        public UserForgetPwd UserInfo { get; set; }

        public UserForgetPwdViewModel()
        {
            UserInfo = new UserForgetPwd();

           
            _baseBll = IocManager.Current.Resolve<IBaseService>();
            _userBll = IocManager.Current.Resolve<IUserService>();

            SendMsgCommand = new RelayCommand(async () =>
            {
                await CommandWrapper.Wrapper(() =>
                {
                    // Only the Account field is checked here, since sending a code needs nothing
                    // else from the form.
                    if (UserInfo.ValidateProperties("Account"))
                        return _baseBll.SendModifyPwdsMsg(UserInfo.Account);

                    return null;
                }, (responseData) =>
                {
                    // A failed send puts the service's Reason on Account as a validation error and
                    // returns before any countdown, so the button stays enabled.
                    if (!responseData.Success)
                    {
                        UserInfo.SetErrorInfo("Account", responseData.Reason);
                        return;
                    }
                    UserInfo.ValidateCode = responseData.Result;

                    // A new CountDown is built on every successful send; each tick writes its
                    // CurrentSecond plus the retry text into the caption, and the stop handler
                    // resets caption and enabling.
                    var countDown = new CountDown(60);
                    countDown.OnStart += (sender, args) => { IsSendMsgEnabled = false; };
                    countDown.OnSecodChanged += (sender, args) =>
                    {
                        var temp = sender as CountDown;
                        if (temp != null)
                            ContentOfSendMsg = $"{temp.CurrentSecond} 秒后重试";
                    };
                    countDown.OnStop += (sender, args) =>
                    {
                        IsSendMsgEnabled = true;
                        ContentOfSendMsg = "发送验证码";
                    };

                    countDown.Start();
                }, "", "", "");

            });

            ForgetPwdCommand = new RelayCommand(() =>
            {
                CommandWrapper.WrapperWithProgress(() =>
                {
                    // ValidateAll checks every field, so an incomplete form never reaches
                    // UserForgetPwd.
                    if (UserInfo.ValidateAll())
                    {
                        return _userBll.UserForgetPwd(UserInfo);
                    }

                    return null;
                }, null, ConfigurationHelper.TokenForgetPwdProgress);
            });
        }

        public ICommand SendMsgCommand { get; set; }

        public ICommand ForgetPwdCommand { get; set; }
    }
}
