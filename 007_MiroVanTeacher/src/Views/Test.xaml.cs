/*
 * Test page that downloads the file at the typed address through the shared download core.
 */
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MiroVan.Teacher.Views
{
    /// <summary>
    /// Test.xaml 的交互逻辑
    /// </summary>
    public partial class Test : Page
    {
        public Test()
        {
            InitializeComponent();

        }

        private async void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var url = TextBoxUrl.Text;
            // An empty box does nothing. Any other text goes to the downloader as typed.
            if (!string.IsNullOrEmpty(url))
            {
                // Gets the current download core, then starts a download described by a property
                // object built from the URL.
                var core = await FileDownLoadCore.GetCurrentAsyncs();
                await core.StartDownLoad(FileDownLoader.CreateFileDownLoadProperty(url));
            }
        }
    }



}
