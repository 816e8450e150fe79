/*
 * Sends a plain error string on the application's exception-handler token through MVVM Light's
 * default messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class CommonMessengerSend
    {
        public static void SendExceptionMessage(string message)
        {
            Messenger.Default.Send(message, ConfigurationHelper.TokenExceptionHandler);
        }
    }
}
