/*
 * Model for a reply-entry dialog. The user types ReplyContent; close hides the dialog; commit
 * either runs the registered callback or shows an error. The callback takes no arguments, so it
 * has to read ReplyContent from this instance itself.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.ViewModel.UserControl
{
    public class ReplyCommentViewModel:ViewModelBase
    {
        private string _replyContent;
        private bool _isOpen;
        private string _errorInfo;
        private Action _commiteAction;


        /// <summary>
        /// 获取或设置回复内容
        /// </summary>
        public string ReplyContent
        {
            get { return _replyContent; }
            set
            {
                _replyContent = value;
                RaisePropertyChanged(()=>ReplyContent);
            }
        }

        /// <summary>
        /// 获取或设置窗体是否打开
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(()=>IsOpen);
            }
        }


        /// <summary>
        /// 获取或设置错误信息
        /// </summary>
        public string ErrorInfo
        {
            get { return _errorInfo; }
            set
            {
                _errorInfo = value;
                RaisePropertyChanged(()=>ErrorInfo);
            }
        }

        /// <summary>
        /// 获取或设置关闭窗体命令
        /// </summary>
        public ICommand CloseCommand { get;set; }
        /// <summary>
        /// 获取或设置提交表单命令
        /// </summary>
        public ICommand CommitCommand { get; set; }


        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public ReplyCommentViewModel()
        {
            CloseCommand=new RelayCommand(() =>
            {
                IsOpen = false;
            });

            CommitCommand=new RelayCommand(() =>
            {
                // Whitespace-only text is rejected here, unlike the empty-only check in
                // CommentPopupViewModel. For example, a reply of two spaces sets ErrorInfo and
                // calls nothing.
                if (!string.IsNullOrWhiteSpace(ReplyContent))
                {
                   
                    // On success ErrorInfo is not cleared, and the dialog stays open unless the
                    // callback closes it.
                    _commiteAction?.Invoke();
                }
                else
                {
                    ErrorInfo = "回复内容不能为空！";
                }
            });
        }

        /// <summary>
        /// 设置提交回复回调函数
        /// </summary>
        /// <param name="commiteAction">回调函数</param>
        public void SetCommitAction(Action commiteAction)
        {
            // Replaces any earlier callback. With a null callback, committing valid text does
            // nothing.
            _commiteAction = commiteAction;
        }
    }
}
