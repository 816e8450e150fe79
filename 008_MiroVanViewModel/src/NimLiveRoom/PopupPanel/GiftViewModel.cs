/*
 * Lets a student pick one of the gifts held in LiveGlobalInfoProvider.GiftModels and send it to
 * the current teacher through ILiveService. A failure is shown as a popup message. A success
 * broadcasts the chosen gift id so other views can react.
 */
#region using

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Live;
using MiroVan.Model.Live;

#endregion


namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class GiftViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved once per instance from the IoC container with an empty key.
        /// </summary>
        private readonly ILiveService _liveService = IocManager.Current.ResolveOptional<ILiveService>("");
        public List<GiftModel> GiftModels { get; private set; }
        /// <summary>
        /// Bound from the view, and it stays empty until a gift is chosen.
        /// </summary>
        public string SelectedGiftId { get; set; }

        public ICommand GivingGiftCommand { get; set; }
        public GiftViewModel()
        {
            SelectedGiftId = string.Empty;
            GiftModels = LiveGlobalInfoProvider.GiftModels;
            GivingGiftCommand = new RelayCommand(async () => await GivingGiftAction());
        }

        /// <summary>
        /// An empty selection sends nothing. A failure message appends the service's Reason text,
        /// and the popup goes out on TokenLiveInfoPopup.
        /// </summary>
        private async Task GivingGiftAction()
        {
            if (string.IsNullOrEmpty(SelectedGiftId))
                return;
            var result = await _liveService.GivingGift(SelectedGiftId, LiveGlobalInfoProvider.TeacherId);
            if (!result.Success)
            {
                var model = new CommonMessageModel()
                {
                    CommonMessageType = LiveCommonMessageType.Normal,
                    Message = "礼物赠送失败：" + result.Reason
                };
                Messenger.Default.Send(new MessengerTransmissionModel()
                {
                    TransmissionData = model
                }, ConfigurationHelper.TokenLiveInfoPopup);
            }
            else
            {
                Messenger.Default.Send(new MessengerTransmissionModel()
                {
                    TransmissionData = SelectedGiftId
                }, ConfigurationHelper.StudentGivingGiftSuccess);
            }
        }
    }
}
