/*
 * Code-behind that only loads the waiting window's XAML.
 */
using System.Windows;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 进入教室前加载课堂数据时显示的等待窗口
    /// </summary>
    public partial class LiveLoadingWindow : Window
    {
        public LiveLoadingWindow()
        {
            InitializeComponent();
        }
    }
}
