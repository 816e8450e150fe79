/*
 * Builds a row of tool buttons above a slot for the chosen tool's size and color panel, and drives
 * an annotation window it creates itself. Drawing tools are toggle buttons that pick the tool,
 * swap in that tool's panel, hand its ToolKit to the annotation window and show it; undo and close
 * are plain buttons that only send their brush type. The selection is cleared both by choosing
 * another tool and by the closed-panel message, and hiding this window sets the annotation brush
 * type to Close.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl.Panel;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 屏幕共享时显示的工具窗口（由直播间视图模型显示、隐藏、关闭）：选择屏幕批注窗口 TransparentWindow 的工具，
    /// 所选工具的颜色、大小在 SizeColorPanel 中设置
    /// </summary>
    public class ToolkitWindow : Window
    {
        /// <summary>
        /// Created with the primary screen width; it lives as long as this window and is closed
        /// together with it.
        /// </summary>
        private readonly TransparentWindow _transparentWindow = new TransparentWindow(SystemParameters.PrimaryScreenWidth);
        private readonly StackPanel _toolButtons = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly ContentControl _sizeColorPanel = new ContentControl();

        public ToolkitWindow()
        {
            Topmost = true;
            WindowStyle = WindowStyle.ToolWindow;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new StackPanel { Children = { _toolButtons, _sizeColorPanel } };
            AddToolButton("画笔", ScreenBurshType.Line, new SizeColorPanel(ScreenBurshType.Pen, new ToolKit(3)));
            AddToolButton("箭头", ScreenBurshType.ArrowLine, new SizeColorPanel(ScreenBurshType.Pen, new ToolKit(3)));
            AddToolButton("矩形", ScreenBurshType.Rectangle, new SizeColorPanel(ScreenBurshType.Pen, new ToolKit(3)));
            AddToolButton("椭圆", ScreenBurshType.Ellipse, new SizeColorPanel(ScreenBurshType.Pen, new ToolKit(3)));
            AddToolButton("文字", ScreenBurshType.Text, new SizeColorPanel(ScreenBurshType.Ink, new ToolKit(16)));
            // A null panel makes a plain button, so undo and close leave the tool selection and
            // the panel as they are.
            AddToolButton("撤销", ScreenBurshType.Undo, null);
            AddToolButton("关闭", ScreenBurshType.Close, null);
            //批注窗口关闭（关闭按钮或 Esc）后清空工具的选择
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.TokenClosedDrawPaenl, model => ClearToolChoosed());
            IsVisibleChanged += (sender, args) =>
            {
                // Hiding the toolbar also sets the annotation window's brush type to Close, so no
                // drawing tool stays selected there while the tools are out of sight.
                if (!IsVisible) _transparentWindow.BurshType = ScreenBurshType.Close;
            };
            Closed += (sender, args) => _transparentWindow.Close();
        }

        /// <summary>
        /// 画图工具为单选按钮，撤销、关闭为普通按钮
        /// </summary>
        private void AddToolButton(string content, ScreenBurshType burshType, SizeColorPanel sizeColorPanel)
        {
            ButtonBase button = sizeColorPanel == null ? (ButtonBase)new Button() : new ToggleButton();
            button.Content = content;
            button.Margin = new Thickness(2);
            button.Click += (sender, args) =>
            {
                if (sizeColorPanel != null)
                {
                    // Unchecks every tool first, then checks this one, so exactly one tool is
                    // checked and a second click on it does not uncheck it.
                    ClearToolChoosed();
                    ((ToggleButton)button).IsChecked = true;
                    _sizeColorPanel.Content = sizeColorPanel;
                    _transparentWindow.ToolKit = sizeColorPanel.ToolKit;
                    _transparentWindow.Show();
                }
                // Runs for all buttons, and for drawing tools only after the annotation window is
                // shown.
                _transparentWindow.BurshType = burshType;
            };
            _toolButtons.Children.Add(button);
        }

        private void ClearToolChoosed()
        {
            foreach (var toggleButton in _toolButtons.Children.OfType<ToggleButton>())
            {
                toggleButton.IsChecked = false;
            }
            _sizeColorPanel.Content = null;
        }
    }
}
