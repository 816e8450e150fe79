/*
 * Shows a short message in a popup centred on the primary screen, then fades it out and closes it.
 * Show sets the text and, optionally, the fade length. Opening the popup starts a storyboard that
 * fades the border, and the storyboard's completion closes the popup again so that each later Show
 * replays the fade.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    /// <summary>
    /// WaterMarkTooltip.xaml 的交互逻辑
    /// </summary>
    public partial class WaterMarkTooltip : UserControl
    {
        public int DurationTimeSpan
        {
            // Zero or negative values, including the unset default, fall back to 1500 ms; for
            // example, a TransmissionData of 0 still gives a 1.5 s fade.
            get => _durationTimeSpan <= 0 ? 1500 : _durationTimeSpan;
            set => _durationTimeSpan = value;
        }
        public WaterMarkTooltip()
        {
            InitializeComponent();
            Loaded += (sender, args) =>
            {
                // Centres the popup: with a 1920-pixel-wide screen and a 400-pixel popup,
                // HorizontalOffset is (1920 - 400) / 2 = 760.
                TooltipPopup.HorizontalOffset = (SystemParameters.PrimaryScreenWidth - TooltipPopup.ActualWidth) / 2;
                TooltipPopup.VerticalOffset = (SystemParameters.PrimaryScreenHeight - TooltipPopup.ActualHeight) / 2;
            };

            TooltipPopup.Opened += TooltipPopup_Opened;
        }

        private int _durationTimeSpan;

        /// <summary>
        /// 显示TokenWaterMarkTooltip消息：ShowMessage为内容，TransmissionData（若有）为淡出毫秒数
        /// </summary>
        public void Show(MessengerTransmissionModel model)
        {
            if (model.TransmissionData != null)
            {
                // Convert.ToInt32 throws on non-numeric data. The value stays in effect for later
                // calls that pass no duration.
                DurationTimeSpan = Convert.ToInt32(model.TransmissionData);
            }
            TooltipLabel.Content = model.ShowMessage;
            TooltipPopup.IsOpen = true;
        }

        /// <summary>
        /// 窗体显示，然后淡出，淡出结束自动关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TooltipPopup_Opened(object sender, System.EventArgs e)
        {
            // 创建一个双精度动画
            DoubleAnimation doubleAnimation = new DoubleAnimation();

            // 配置动画参数，设置开始的透明度
            doubleAnimation.From = 0.5;

            // 动画过程让它的Opacity属性变为0
            doubleAnimation.To = 0;

            // 动画过程默认为1500毫秒
            doubleAnimation.Duration = TimeSpan.FromMilliseconds(DurationTimeSpan);

            // 创建一个分镜脚本对象
            Storyboard storyboard = new Storyboard();

            // 设置动画需要控制的控件以及控件的哪个属性
            Storyboard.SetTarget(doubleAnimation, TooltipBorder);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(OpacityProperty));
            storyboard.Children.Add(doubleAnimation);
            storyboard.Completed += (o, args) =>
            {
                // Closing at the end lets the next IsOpen = true raise Opened again and restart
                // the fade.
                TooltipPopup.IsOpen = false;
            };
            storyboard.Begin();
        }
    }
}
