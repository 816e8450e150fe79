/*
 * Bindable login form model that, besides the MvvmLight notification, raises its own
 * OnPropertyChanged event with the property name after each change. The Required attributes on
 * UserName and Password feed the ValidateModelBase checks.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MiroVan.Model.UserLogin
{
    /// <summary>
    /// 登录页面data model
    /// </summary>
    public class UserLogin : ValidateModelBase
    {
        #region 字段

        private string _userName;

        private string _password;

        private bool _isSavePwd;

        private bool _isAutoLogin;

        #endregion 字段

        #region 事件
        /// <summary>
        /// 属性发生变化时触发该事件
        /// </summary>
        public event EventHandler<string> OnPropertyChanged;
        #endregion

        #region 属性
        /// <summary>
        /// 登录账户
        /// </summary>
        [Required(ErrorMessage = "请您输入账号后登录")]
        public string UserName
        {
            get { return _userName; }
            set
            {
                // Only UserName skips notification when the value is unchanged; the other setters
                // raise both notifications on every assignment.
                if (value != this._userName)
                {
                    this._userName = value;
                    RaisePropertyChanged(() => UserName);
                    // The custom event fires after the MvvmLight notification for the same change.
                    OnOnPropertyChanged("UserName");
                }
            }
        }
        /// <summary>
        /// 登录密码
        /// </summary>
        [Required(ErrorMessage = "请您输入密码后登录")]
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
                OnOnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// 是否记忆密码
        /// </summary>
        public bool IsSavePwd
        {
            get { return _isSavePwd; }
            set
            {
                _isSavePwd = value;
                RaisePropertyChanged(() => IsSavePwd);
                OnOnPropertyChanged("IsSavePwd");
            }
        }

        /// <summary>
        /// 是否自动登录
        /// </summary>
        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                _isAutoLogin = value;
                RaisePropertyChanged(() => IsAutoLogin);
                OnOnPropertyChanged("IsAutoLogin");
                //如果自动登录设置为true，那么必须设置为保存密码
                if (value)
                {
                    // Setting IsAutoLogin to true then sets IsSavePwd, so handlers receive
                    // IsAutoLogin first and IsSavePwd second. Setting it to false leaves IsSavePwd
                    // as it was.
                    IsSavePwd = true;
                }
            }
        }
        #endregion 属性

        /// <summary>
        /// 属性发生变化
        /// </summary>
        /// <param name="name">属性名称</param>
        protected virtual void OnOnPropertyChanged(string name)
        {
            // With no subscribers the event is null, and the call does nothing.
            OnPropertyChanged?.Invoke(this, name);
        }
    }
}
