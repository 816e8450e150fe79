/*
 * Fills an incoming chat bubble from a message view model, showing either its text or an animated
 * gift image, then sets DataContext for the remaining bindings.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using MiroVan.ViewModel.NimLiveRoom.Request;
using MiroVan.ViewModel.UserControl;
using WpfAnimatedGif;

namespace MiroVan.Teacher.CustomUserControl.Panel {
    public partial class LiveChatRecivePanel : UserControl {
        public LiveChatRecivePanel() {
            InitializeComponent();
        }

        public void SetDataContext(UserMessageViewModel viewModel) {
            if (viewModel.IsGiftMessage) {
                MessageContent.Visibility = System.Windows.Visibility.Hidden;
                GiftContent.Visibility = System.Windows.Visibility.Visible;
                // For gifts, Message holds GiftModel JSON whose Url is loaded as a bitmap and
                // animated by WpfAnimatedGif. A null or malformed Url makes the Uri constructor
                // throw.
                var bitmapImage = new BitmapImage(new System.Uri(JsonConvert.DeserializeObject<GiftModel>(viewModel.Message).Url));
                ImageBehavior.SetAnimatedSource(GiftContent, bitmapImage);
            } else {
                MessageContent.Visibility = System.Windows.Visibility.Visible;
                GiftContent.Visibility = System.Windows.Visibility.Hidden;
                MessageContent.Content = viewModel.Message;
            }
            DataContext = viewModel;
        }
    }
}
