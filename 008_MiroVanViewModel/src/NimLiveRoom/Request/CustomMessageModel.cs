/*
 * Generic envelope for a custom message of payload type T, with sender name and avatar and a
 * ToUserId target.
 */
using System;

namespace MiroVan.ViewModel.NimLiveRoom.Request
{
  public class CustomMessageModel<T>
    {
        public CustomMessageModel()
        {
            // Format "N" gives 32 hex digits with no hyphens, so each new instance starts with its
            // own id.
            MessageId = Guid.NewGuid().ToString("N");
        }
        public string MessageId { get; set; }
        public MessageType MessageType { get; set; }
        public T MessageContent { get; set; }
        public string UserName { get; set; }
        public string UserAvater { get; set; }
        public string ToUserId { get; set; }
    }
}
