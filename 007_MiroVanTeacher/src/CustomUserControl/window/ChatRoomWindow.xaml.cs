/*
 * Chat room window that creates its own ChatRoomViewModel, so each window instance has separate
 * chat state.
 */
using System.Windows;
using MiroVan.ViewModel.LiveRoom;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 直播间（声网）聊天室窗口
    /// </summary>
    public partial class ChatRoomWindow : Window
    {
        public ChatRoomWindow()
        {
            InitializeComponent();
            DataContext = new ChatRoomViewModel();
        }
    }
}
