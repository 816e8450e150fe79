/*
 * Bindable view item for a person card. Each property stores a backing field and raises
 * MvvmLight's PropertyChanged on every set, even when the value is unchanged, so bound views
 * refresh.
 */
using GalaSoft.MvvmLight;
using MiroVan.CommonHelper;

namespace MiroVan.Model.Student
{
    /// <summary>
    /// 学生信息项目
    /// </summary>
    public class StudentPanelItem : ObservableObject
    {
        private string _id;
        /// <summary>
        /// Id
        /// </summary>
        public string Id 
        {
            get
            {
                return _id;
            }
            set 
            {
                _id = value;
                RaisePropertyChanged(() => this.Id);
            }
        }

        private string _avater;
        /// <summary>
        /// 老师头像
        /// </summary>
        public string Avater
        {
            get
            {
                // The raw address is kept as stored and is resized on every read to an 80x80 box
                // in fill mode with limit false. Addresses that fail the URL check in
                // CustomeIamgeUrl come back as set, and null stays null.
                return CustomeIamgeUrl.GetImage(_avater, 80, 80, false, ZoomType.fill);
            }
            set 
            {
                _avater = value;
                // Notifying Avater makes bindings re-read the getter, which yields the resized URL
                // rather than the value just assigned.
                RaisePropertyChanged(() => this.Avater);
            }
        }

        private string _userName;
        /// <summary>
        /// 老师姓名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set 
            {
                _userName = value;
                RaisePropertyChanged(() => this.UserName);
            }
        }

        private string _personalSign;
        /// <summary>
        /// 个性签名
        /// </summary>
        public string PersonalSign
        {
            get { return _personalSign;}
            set
            {
                _personalSign = value;
                RaisePropertyChanged(() => PersonalSign);
            }
        }

        private string _shortPersonSign;
        /// <summary>
        /// 简化后的个性签名
        /// </summary>
        public string ShortPersonSign
        {
            get { return _shortPersonSign;}
            set
            {
                _shortPersonSign = value;
                // Not derived from PersonalSign here; callers set the two separately.
                RaisePropertyChanged(() => ShortPersonSign);
            }
        }


        private bool _canComment;
        /// <summary>
        /// 评论按钮是否可用
        /// </summary>
        public bool CanComment
        {
            get { return _canComment;}
            set
            {
                _canComment = value;
                RaisePropertyChanged(() => CanComment);
            }
        }
    }
}
