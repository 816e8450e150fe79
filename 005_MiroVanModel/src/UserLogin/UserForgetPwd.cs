/*
 * Bindable form model for resetting a password, where each setter stores its field and raises
 * PropertyChanged. The data-annotation attributes on Account, Password and ValidateCode are what
 * ValidateModelBase checks through ValidateAll, ValidateProperties and its error indexer.
 */
using System.ComponentModel.DataAnnotations;

namespace MiroVan.Model.UserLogin
{
    /// <summary>
    /// 忘记密码页面data model
    /// </summary>
    public class UserForgetPwd : ValidateModelBase
    {
        #region 字段
        private string _account; 
        private string _password; 
        private string _validateCode; 
        private string _comfirePwd; 
        #endregion

        #region 属性
        /// <summary>
        /// 登录账户
        /// </summary>
        [Required(ErrorMessage = "不能为空")]
        [RegularExpression(@"^[1]+[3-9]+\d{9}", ErrorMessage = "手机号不正确")]
        public string Account 
        { 
            // The account pattern has no end anchor, so "13812345678" passes, and so does any
            // longer string that starts with such a match.
            get { return _account; }
            set
            {
                _account = value;
                RaisePropertyChanged(() => Account);
            }
        }
        /// <summary>
        /// 登录密码
        /// </summary>
        [Required(ErrorMessage = "不能为空")]
        [MinLength(6, ErrorMessage = "最少6位")]
        public string Password 
        { 
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
        /// <summary>
        /// 验证码
        /// </summary>
        [Required(ErrorMessage = "不能为空")]
        public string ValidateCode 
        { 
            get { return _validateCode; }
            set
            {
                _validateCode = value;
                RaisePropertyChanged(() => ValidateCode);
            }
        }

        /// <summary>
        /// 确认密码
        /// </summary>
        public string ComfirePwd
        {
            // ComfirePwd has no attributes, so the base validation never checks it or compares it
            // with Password.
            get { return _comfirePwd; }
            set
            {
                _comfirePwd = value;
                RaisePropertyChanged(() => ComfirePwd);
            }
        } 
        #endregion
    }
}
