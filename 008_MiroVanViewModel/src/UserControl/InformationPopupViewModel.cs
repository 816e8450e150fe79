/*
 * Confirmation dialog model with a message, an open flag, and close and commit commands. It starts
 * open with a default prompt, and the caller usually overwrites the text and registers an action
 * with SetCommiteAction. Close only hides the dialog, while commit runs the registered action and
 * then hides it.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.ViewModel.UserControl
{
    public class InformationPopupViewModel:ViewModelBase
    {
        private string _infomationText;
        private bool _isOpen;
        private ICommand _closeCommand;
        private ICommand _commiteCommand;
        private Action _commiteAction;


        /// <summary>
        /// 获取或设置提示字符
        /// </summary>
        public string InfomationText
        {
            get { return _infomationText; }
            set
            {
                _infomationText = value;
                RaisePropertyChanged(()=>InfomationText);
            }
        }


        /// <summary>
        /// 获取或设置是否打开弹出窗口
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
        /// 取消命令
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
            set
            {
                _closeCommand = value;
                RaisePropertyChanged(()=>CloseCommand);
            }
        }

        /// <summary>
        /// 提交命令
        /// </summary>
        public ICommand CommitCommand
        {
            get
            {
                return _commiteCommand;
            }
            set
            {
                _commiteCommand = value;
                RaisePropertyChanged(()=>CommitCommand);
            }
        }

        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public InformationPopupViewModel()
        {
            InfomationText = "确定执行该操作？";
            // A new instance is therefore already visible when it is bound, without the caller
            // setting IsOpen.
            IsOpen = true;
            CloseCommand =new RelayCommand(() =>
            {
                IsOpen = false;
            });

            CommitCommand=new RelayCommand(() =>
            {
                // The action runs before IsOpen is cleared, so if the action throws, the dialog
                // stays open. With no action registered, commit just closes the dialog.
                _commiteAction?.Invoke();
                IsOpen = false;
            });
        }

        /// <summary>
        /// 设置提交回调函数
        /// </summary>
        /// <param name="commitAction"></param>
        public void SetCommiteAction(Action commitAction)
        {
            // Calling this again replaces the earlier action rather than adding a second one.
            _commiteAction = commitAction;
        }
    }
}
