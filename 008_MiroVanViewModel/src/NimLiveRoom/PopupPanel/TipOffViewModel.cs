/*
 * Backs a report popup. TipOffCommand checks the selected TipOffType and text, calls
 * LiveGlobalInfoProvider.TipOffAsync, and on success sends a LiveTipOffSuccess message through the
 * MVVM Light messenger. Validation problems and server failures are shown through PromptInfo
 * instead.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
  public  class TipOffViewModel:ViewModelBase
    {
        public TipOffType TipOffType { get; set; }
        public String Content
        {
            get { return _content; }
            set { _content = value;
                RaisePropertyChanged(() => Content);
            }
        }

        public string PromptInfo
        {
            get { return _promptInfo; }
            set
            {
                _promptInfo = value;
                RaisePropertyChanged(()=>PromptInfo);
            }
        }

        public ICommand TipOffCommand { get; set; }

        private string _content;
        private string _promptInfo;

        public TipOffViewModel()
        {
            Content = string.Empty;
            TipOffType = TipOffType.None;
            // RelayCommand takes a void delegate, so the task is awaited inside an async lambda.
            TipOffCommand=new RelayCommand(async()=> await TipOffAction());
        }

        private async Task TipOffAction()
        {
            // A type must be chosen, and free text is required only for Others. For example,
            // Others with empty Content stops here, while any other type may be sent with empty
            // Content.
            if (TipOffType == TipOffType.None)
            {
                PromptInfo = "请先选择一个举报项";
                return;
            }
            if (TipOffType == TipOffType.Others && string.IsNullOrEmpty(Content))
            {
                PromptInfo = "请输入举报内容";
                return;
            }
            var response=await LiveGlobalInfoProvider.TipOffAsync(TipOffType,Content);
            if (!response.Success)
            {

                // The server's reason is shown in the prompt, and no success message is sent.
                PromptInfo = response.Reason;
                return;
            }
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.LiveTipOffSuccess);
        }

    }
}
