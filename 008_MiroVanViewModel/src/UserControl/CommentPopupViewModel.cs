/*
 * Drives a popup where the user types comment text under a heading and a watermark hint. A caller
 * arms it with SetCommitCommand, passing a callback and an opaque argument. The commit command
 * then hands both the typed text and that argument back. Empty text is refused with an error
 * message instead of calling back, and cancelling only hides the window.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.ViewModel.UserControl
{
    //评论弹出窗口viewModel
    public class CommentPopupViewModel:ViewModelBase
    {
        private bool _isShowCommentWindow;
        private string _commentContent;
        private string _contentWaterMark;
        private string _errInfo;
        /// <summary>
        /// Callback and argument stored by SetCommitCommand. Until that method is called,
        /// committing non-empty text does nothing.
        /// </summary>
        private Action<string,object> _action;
        private object _arg; 

        public bool IsShowCommentWindow
        {
            get { return _isShowCommentWindow; }
            set
            {
                _isShowCommentWindow = value;
                RaisePropertyChanged(()=>IsShowCommentWindow);
            }
        }

        public string CommentContent
        {
            get { return _commentContent; }
            set
            {
                _commentContent = value;
                RaisePropertyChanged(()=>CommentContent);
            }
        }

        private string _headContent;

        public string HeadContent
        {
            get { return _headContent; }
            set
            {
                _headContent = value;
                RaisePropertyChanged(()=>HeadContent);
            }
        }

        public string ContentWaterMark
        {
            get { return _contentWaterMark; }
            set
            {
                _contentWaterMark = value;
                RaisePropertyChanged(()=>ContentWaterMark);
            }
        }

        public string ErrorInfo
        {
            get { return _errInfo; }
            set
            {
                _errInfo = value;
                RaisePropertyChanged(()=>ErrorInfo);
            }
        }

        /// <summary>
        /// 取消按钮命令
        /// </summary>
        public ICommand CanceledCommand { get; set; }

        /// <summary>
        /// 提交按钮命令
        /// </summary>
        public ICommand CommitCommand { get; set; }

        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public CommentPopupViewModel()
        {
            CanceledCommand =new RelayCommand(() =>
            {
                IsShowCommentWindow = false;
            });

            CommitCommand=new RelayCommand(() =>
            {
                // IsNullOrEmpty lets whitespace-only text through: for example, three spaces pass
                // this check and are handed to the callback.
                if (!string.IsNullOrEmpty(CommentContent))
                {
                    // The window is not closed here. Hiding it is left to the callback or to the
                    // cancel command.
                    _action?.Invoke(CommentContent,_arg);
                }
                else
                {
                    ErrorInfo = "内容不能为空！";
                }
               
            });
        }

        /// <summary>
        /// 设置提交命令回调函数
        /// </summary>
        /// <param name="action"></param>
        /// <param name="arg"></param>
        public void SetCommitCommand(Action<string,object> action,object arg)
        {
            // Clearing ErrorInfo lets the popup be reused without showing an error left over from
            // an earlier empty submit.
            this.ErrorInfo = string.Empty;
            _action = action;
            _arg = arg;
        }
    }
}
