/*
 * Sends popup requests as MessengerTransmissionModel messages through MVVM Light's default
 * Messenger. Only recipients registered for this type with the same ConfigurationHelper token
 * receive them, so the token picks the popup kind.
 */
using GalaSoft.MvvmLight.Messaging;

namespace MiroVan.CommonHelper.ExceptionHandler
{
    public class PopupHandler
    {
        public static void PopupException(string errMessage)
        {
            MessengerTransmissionModel model = new MessengerTransmissionModel()
            {
                ShowMessage = errMessage
            };
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(model, ConfigurationHelper.TokenDeletePopup);
        }

        /// <summary>
        /// The duration is boxed into TransmissionData as an int, so receivers must unbox it as
        /// int.
        /// </summary>
        public static void WaterMarkPopup(string showMessage, int animationDuration = 1500)
        {
            MessengerTransmissionModel model = new MessengerTransmissionModel()
            {
                ShowMessage = showMessage,
                TransmissionData = animationDuration
            };
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(model, ConfigurationHelper.TokenWaterMarkTooltip);
        }
    }

    /// <summary>
    /// One message shape serves several popup kinds, and each sender fills only the fields it
    /// needs.
    /// </summary>
    public class MessengerTransmissionModel
    {

        public ProgressState ProgressState { get; set; }
        public bool ResultState { set; get; }
        public string ShowMessage { set; get; }

        public string ShowTitle { get; set; }

        public bool IsProgressCanCancel { get; set; }

        public object TransmissionData { get; set; }
    }

}
