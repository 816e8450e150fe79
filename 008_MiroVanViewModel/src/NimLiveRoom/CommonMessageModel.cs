/*
 * Pairs a message text with its LiveCommonMessageType category.
 */
namespace MiroVan.ViewModel.NimLiveRoom
{
   public class CommonMessageModel
    {
        public LiveCommonMessageType CommonMessageType { get; set; }
        public string Message { get; set; }
    }
}
