/*
 * Reports whether a messaging login succeeded and its failure code. Each setter stores the new
 * value and then raises PropertyChanged for that property, so bound views refresh.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.Model.IM
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public class LoginResult : ObservableObject
    {
        /// <summary>
        /// 登录是否成功
        /// </summary>
        public bool Success
        {
            get { return _success; }
            set
            {
                _success = value;
                // This is raised on every assignment, even when the value is unchanged, because
                // the setter never compares the old value with the new one.
                RaisePropertyChanged(() => Success);
            }
        }

        /// <summary>
        /// 失败状态码
        /// </summary>
        public int StatusCode
        {
            get => _statusCode;
            set
            {
                _statusCode = value;
                RaisePropertyChanged(() => StatusCode);
            }
        }

        private bool _success;

        private int _statusCode;
    }
}
