/*
 * Drives the registration form. SendMsgCommand validates UserRegister.Account and asks the base
 * service to send a registration code, and RegisterCommand submits the full UserRegister model to
 * the user service after validating every field. When a check fails, the command returns null to
 * the wrapper instead of calling a service. On a successful send the returned code is stored in
 * UserRegister.ValidateCode, and a 60-second countdown disables the send button and shows the
 * remaining seconds in its caption. ContentOfSendMsg and IsSendMsgEnabled raise change
 * notifications so those updates reach the screen.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;
using MiroVan.Model.Base;
using MiroVan.Model.UserLogin;
using MiroVan.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MiroVan.IServices.Base;
using MiroVan.IServices.User;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.Infrastructure.DI;

namespace MiroVan.ViewModel
{
    public class UserRegisterViewModel : ViewModelBase
    {
        private IBaseService _baseBll;
        private  IUserService _userBll;

        /// <summary>
        /// Default caption of the send button; the countdown's stop handler restores exactly this
        /// text.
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
        /// False only between the countdown's start and stop handlers.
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

        /// <summary>
        /// Form model shared by both commands; the send step writes the service's code into its
        /// ValidateCode before registration is submitted.
        /// </summary>
        public UserRegister UserRegister { get; set; }

        public UserRegisterViewModel()
        {
            
            UserRegister = new UserRegister();

            _baseBll = IocManager.Current.Resolve<IBaseService>();
            _userBll = IocManager.Current.Resolve<IUserService>();

            SendMsgCommand = new RelayCommand(async () =>
            {
                await CommandWrapper.Wrapper(() =>
                {
                    if (UserRegister.ValidateProperties("Account"))
                        return _baseBll.SendRegisterMsg(UserRegister.Account);

                    return null;
                }, (responseData) =>
                {
                    // The success branch returns after starting the countdown, so the error line
                    // below runs only when Success is false.
                    if (responseData.Success)
                    {
                        UserRegister.ValidateCode = responseData.Result;

                        // Each successful send gets its own 60-second CountDown whose tick handler
                        // writes CurrentSecond and the retry text into the caption.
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
                        return;
                    }

                    // The service's Reason becomes a validation error on Account, and the button
                    // stays enabled for another attempt.
                    UserRegister.SetErrorInfo("Account",responseData.Reason);
                }, "", "", "");

            });

            RegisterCommand = new RelayCommand(() =>
            {
                CommandWrapper.WrapperWithProgress(() =>
                {
                    // Registration goes ahead only when ValidateAll passes for every field of the
                    // form.
                    if (UserRegister.ValidateAll())
                    {
                        return _userBll.UserRegister(UserRegister);
                    }

                    return null;
                }, null, ConfigurationHelper.TokenRegisterProgress);
            });
        }

        public ICommand SendMsgCommand { get; set; }

        public ICommand RegisterCommand { get; set; }
    }
}
