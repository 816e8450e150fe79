/*
 * Shows a draggable prompt about how file import works, but only while the configuration flag
 * IsNotifyUserFileOperateWay is true. The no-longer-notify handler clears that flag through
 * ModifyConfiguration and then dismisses the window.
 */
using System.Windows;
using System.Windows.Input;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// ImportFilePrompt.xaml 的交互逻辑
    /// </summary>
    public partial class ImportFilePrompt:Window
    {
        public ImportFilePrompt()
        {
            InitializeComponent();
            // Closing is cancelled and turned into Hide, so the Close() calls in the handlers
            // below keep the instance alive for the next ShowWindow call.
            this.Closing += (sender, args) =>
            {
                Hide();
                args.Cancel = true;
            };
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        public void ShowWindow()
        {
            if (ConfigurationFileOperate.ConfigurationModel.IsNotifyUserFileOperateWay)
                Show();
        }

        private void NoLongerNotify(object sender, RoutedEventArgs e)
        {
            ConfigurationFileOperate.ModifyConfiguration((model) =>
            {
                model.IsNotifyUserFileOperateWay = false;
            });
            Close();
        }
    }
}
