/*
 * Hosts a live video room page. The constructor builds the view model from the toolkit window, the
 * camera window and the camera window's remote handles, fills the role combo box and selects the
 * broadcaster channel by default. Once the page has loaded, the engine is started asynchronously
 * with the local picture box and three remote picture boxes. Only after that is the chat room
 * window created and handed to the view model. When the page unloads, the view model releases its
 * unmanaged resources, and changing the combo box switches the channel between broadcaster and
 * audience.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.LiveRoom;
using MiroVan.Teacher.CustomUserControl.window;
namespace MiroVan.Teacher.Views.AgroaLive
{
    /// <summary>
    /// LiveRoom.xaml 的交互逻辑
    /// </summary>
    public partial class LiveRoom : Page
    {
        readonly LiveRoomViewModel _viewModel;
        readonly ToolkitWindow _toolkitWindow = new ToolkitWindow();
        readonly CameraWindow _cameraWindow = new CameraWindow();
        private ChatRoomWindow _chatRoomWindow;
        /// <summary>
        /// Role labels for the combo box. The selection handler compares the selected item against
        /// the first string literally, so the labels here and the literal in the handler must stay
        /// identical.
        /// </summary>
        readonly List<string> _userType = new List<string> { "主播方", "观看方" };

        public LiveRoom()
        {
            try
            {
                InitializeComponent();
                //设置频道名要放在INIT之前 INIT是要用到频道名  
                _viewModel = new LiveRoomViewModel(_toolkitWindow, _cameraWindow, _cameraWindow.RemoteIntPtrs.ToArray());
                DataContext = _viewModel;
                ComboBoxUserType.ItemsSource = _userType;
                ComboBoxUserType.SelectedIndex = 0;
                // Matches SelectedIndex 0 above, so the channel name fits the broadcaster role
                // before the engine is initialised on Loaded.
                _viewModel.SetChoosedChanelName(AgroaInvoke.CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER);
                Loaded += async (sender, args) =>
                {
                     // Passes three remote handles, one per remote picture box. Only this many
                     // remote views can be shown.
                     await _viewModel.InitEngin(VedioPictureBox.Handle, 0, new[] { RemotePictureBox1.Handle, RemotePictureBox2.Handle, RemotePictureBox3.Handle });
                    //聊天室要在音视频初始化完成后进行，因为聊天室的初话中事件注册了 OnLogin，发现请求权限，如果在InitEngin函数之前  还未初始化完成 没有撤消，导致聊天室会显示两次
                   _chatRoomWindow = new ChatRoomWindow();
                  _viewModel.SetChatRoomWindow(_chatRoomWindow);
                };
                // Unmanaged resources are released every time the page leaves the visual tree.
                Unloaded += (sender, args) => { _viewModel.DisposeUnmanagedSource(); };
            }
            catch (System.Exception e)
            {
                // Any failure during construction surfaces as a new exception whose message is the
                // original message with a prefix.
                throw new System.Exception("my Logic Err:" + e.Message);
            }
        }//选择的角色不同，设置的频道名不同
        private void ComboBoxUserType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                // Every item other than the first label selects the audience role.
                if (comboBox.SelectedItem.ToString().Equals("主播方"))
                {
                    _viewModel.SetChoosedChanelName(AgroaInvoke.CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER);
                }
                else
                {
                    _viewModel.SetChoosedChanelName(AgroaInvoke.CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE);
                }
            }
        }
       
      
    }
}
