using System.Windows;
using MiroVan.ViewModel.NimLiveRoom;

namespace MiroVan.Teacher.Views.NimLiveRoom
{
    /// <summary>
    /// 直播教室窗口：承载 NimTestViewModel（放大的摄像头画面显示在 ExpandImage 中）
    /// </summary>
    public partial class VirtualRoom : Window
    {
        public VirtualRoom()
        {
            InitializeComponent();
            InitWhiteboard();
            DataContext = new NimTestViewModel(ExpandImage);
        }
    }
}
