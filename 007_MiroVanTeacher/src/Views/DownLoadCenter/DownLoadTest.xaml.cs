/*
 * Starts a download from a fixed address as soon as the page is constructed. Three buttons then
 * pause, resume or cancel that one download through the same view model.
 */
using System.Windows;
using MiroVan.ViewModel;

namespace MiroVan.Teacher.Views.DownLoadCenter
{
    /// <summary>
    /// DownLoadTest.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoadTest
    {
        MiroVan.ViewModel.DownLoad.DownLoadTestViewModel downLoadTest = new ViewModel.DownLoad.DownLoadTestViewModel();
        public DownLoadTest()
        {
            InitializeComponent();
            DataContext = downLoadTest;
            // The download begins during construction, before the page is shown.
            downLoadTest.StartDownLoad("http://file.example/179e1a8c35f011e7adfda395947cc7c2/briefvideo/aaa.wmv");
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            downLoadTest.Pause();
        }

        private async void ResumeButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Resume is asynchronous, so this handler awaits it while Pause and Cancel are called
            // synchronously.
            await downLoadTest.Resume();
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            downLoadTest.Cancel();
        }
    }
}
