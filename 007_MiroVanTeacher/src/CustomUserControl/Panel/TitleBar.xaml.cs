/*
 * Draws two to four equal-width radio-button tabs on a canvas, with a coloured border behind them
 * as the selection highlight, and rebuilds all of it on every size change. TitleList, IsTop and
 * SetDataContext must be set before the first SizeChanged, because the rebuild reads them and
 * command binding throws without a title-bar model. Canvas child 0 is always the highlight and
 * children 1..n are the tabs in title order, which the click handlers rely on. A click slides the
 * highlight, greys every tab, waits for the slide, then whitens the chosen tab, rounds the
 * highlight's outer corner and stores the new index in the model, so later rebuilds keep that tab
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// TitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class TitleBar : UserControl
    {
        private const string RadioButtonNameFormat = "RadioButton_{0}";
        private const string CoverBorderName = "MoveBackGround";
        private int _clickVersion;

        #region Property
        /// <summary>
        /// Must hold two to four titles when the bar is built; null or empty produces no tabs.
        /// </summary>
        public List<string> TitleList { get; set; }
        /// <summary>
        /// Chooses whether the rounded corners go on the top edge or the bottom edge, for both the
        /// outer border and the highlight.
        /// </summary>
        public bool IsTop { get; set; }
        /// <summary>
        /// Set only through SetDataContext; supplies the default index and the tab command, and
        /// receives the index of each clicked tab.
        /// </summary>
        private ViewModel.CourseViewModel.ICustomTitleBar _customTitleBar { get; set; }
        /// <summary>
        /// One fraction of the canvas width per title, all equal to 1/count.
        /// </summary>
        private List<double> TitleWithdPercentList { get; set; }
        /// <summary>
        /// Set once the default tab's command has run.
        /// </summary>
        private bool _isDefaultOpened;
        #endregion

        #region Construct
        public TitleBar()
        {
            InitializeComponent();
            this.SizeChanged += (sender, args) =>
            {
                //此方法调用时，会调用InitRadioButton方法，然而TitleList属性有可能还未赋值，调用此方法时，预示着要重新生成状态栏，故先清空
                TitleBarCanvas.Children.Clear();
                // Building must come before binding, because binding finds the tabs by their
                // canvas position.
                InitRadioButton();
                BindingCommandSetDefault();
            };
        }
        #endregion

        #region Method

        /// <summary>
        /// 绑定内容及命令
        /// </summary>
        /// <param name="customTitleBar"></param>
        public void SetDataContext(ViewModel.CourseViewModel.ICustomTitleBar customTitleBar)
        {
            _customTitleBar = customTitleBar;
            this.DataContext = customTitleBar;
        }

        /// <summary>
        /// 初始化标题栏控件
        /// </summary>
        private void InitRadioButton()
        {
            if (TitleList != null && TitleList.Count > 0)
            {
                // Only 2, 3 or 4 titles pass; more or fewer throws, even after an earlier valid
                // build.
                if (TitleList.Count > 4 || TitleList.Count < 2) throw new ArgumentException("标题的数量范围为【2,4】");

                InitTitleWidthPercent(TitleList.Count);

                //标题栏边框圆角参数设置
                TitleBarBorder.CornerRadius = IsTop ? new CornerRadius(6, 6, 0, 0) : new CornerRadius(0, 0, 6, 6);
                //添加底色
                Border coverBorder = new Border() { Name = CoverBorderName, Background = new SolidColorBrush(Color.FromRgb(118, 197, 208)) };
                coverBorder.SetValue(Canvas.ZIndexProperty, 0);//显示在第一层
                coverBorder.Width = TitleWithdPercentList[0] * TitleBarCanvas.ActualWidth;//宽度
                coverBorder.Height = TitleBarCanvas.ActualHeight;//高度
                //边距
                coverBorder.Margin = new Thickness(TitleWithdPercentList[0] * TitleBarCanvas.ActualWidth * _customTitleBar.DefaultSelectedIndex, 0, 0, 0);
                // Only an end tab gets a rounded highlight corner, matching the outer border's
                // corner on that side; a middle tab keeps square corners.
                if (IsTop)
                {
                    if (_customTitleBar.DefaultSelectedIndex == 0)
                        coverBorder.CornerRadius = new CornerRadius(6, 0, 0, 0);
                    if (_customTitleBar.DefaultSelectedIndex == TitleList.Count - 1)
                        coverBorder.CornerRadius = new CornerRadius(0, 6, 0, 0);
                }
                else
                {
                    if (_customTitleBar.DefaultSelectedIndex == 0)
                        coverBorder.CornerRadius = new CornerRadius(0, 0, 0, 6);
                    if (_customTitleBar.DefaultSelectedIndex == TitleList.Count - 1)
                        coverBorder.CornerRadius = new CornerRadius(0, 0, 6, 0);
                }

                TitleBarCanvas.Children.Add(coverBorder);
                int index = 0;
                foreach (var title in TitleList)
                {
                    RadioButton uc = new RadioButton();
                    uc.Name = string.Format(RadioButtonNameFormat, index);
                    uc.Style = Application.Current.FindResource("TitleTypeRadioButton") as Style;//样式
                    // Each tab sits above the highlight (z 0), so the highlight shows through
                    // behind the text.
                    uc.SetValue(Canvas.ZIndexProperty, index + 1);//显示在第一层
                    uc.GroupName = @"title";//组名
                    uc.Content = title;
                    // The name "RadioButton_n" carries the tab's index, which the click handlers
                    // parse back out.
                    uc.Click += UIElement_Click;
                    uc.MouseEnter += RadioButton_MouseEnter;
                    uc.MouseLeave += RadioButton_MouseLeave;
                    uc.Width = TitleBarCanvas.ActualWidth * TitleWithdPercentList[index];//宽度
                    uc.Height = TitleBarCanvas.ActualHeight;//高度
                    //初始化默认选择项
                    if (_customTitleBar != null && index == _customTitleBar.DefaultSelectedIndex)
                    {
                        uc.IsChecked = true;
                    }
                    if (index != 0) //第一个标题不设置边距
                    {
                        // Tabs are positioned by left margin on the canvas: with 4 titles and a
                        // 400-wide canvas, tab 2 gets 0.25 × 400 × 2 = 200.
                        uc.Margin = new Thickness(TitleWithdPercentList[index] * TitleBarCanvas.ActualWidth * 1 * index, 0, 0, 0);
                    }
                    // The default tab starts white over the highlight; all others start grey.
                    uc.Foreground = index != _customTitleBar.DefaultSelectedIndex ? new SolidColorBrush(Color.FromRgb(57, 57, 57)) : new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    index++;
                    TitleBarCanvas.Children.Add(uc);
                }
            }
        }

        /// <summary>
        /// 鼠标放开状态封装
        /// </summary>
        private void RadioButton_MouseLeave(object sender, MouseEventArgs e)
        {
            RadioButton uc = sender as RadioButton;
            if (uc != null)
            {
                if (uc.IsChecked.HasValue)
                {
                    // Checked tabs are skipped so the selected tab's white text is not overwritten
                    // when the pointer leaves it.
                    if (!uc.IsChecked.Value)//未被选中状态，鼠标移入移出文字颜色变化
                    {
                        Storyboard story = new Storyboard();
                        ColorAnimation colorAnimation = new ColorAnimation();
                        colorAnimation.To = Color.FromRgb(57, 57, 57);
                        colorAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                        SolidColorBrush mBrush = new SolidColorBrush();
                        // The animation has no start value, so it runs from the new brush's own
                        // colour to the target over 100 ms.
                        mBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
                        uc.Foreground = mBrush;
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标进入状态封装
        /// </summary>
        private void RadioButton_MouseEnter(object sender, MouseEventArgs e)
        {
            RadioButton uc = sender as RadioButton;
            if (uc != null)
            {
                if (uc.IsChecked.HasValue)
                {
                    // Hovering an unchecked tab fades its text to the highlight colour;
                    // RadioButton_MouseLeave fades it back to grey.
                    if (!uc.IsChecked.Value)//未被选中状态，鼠标移入移出文字颜色变化
                    {
                        Storyboard story = new Storyboard();
                        ColorAnimation colorAnimation = new ColorAnimation();
                        colorAnimation.To = Color.FromRgb(118, 197, 208);
                        colorAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(100));

                        SolidColorBrush mBrush = new SolidColorBrush();
                        mBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
                        uc.Foreground = mBrush;
                    }
                }
            }
        }

        /// <summary>
        /// 初始化各个按钮宽度比
        /// </summary>
        /// <param name="count"></param>
        private void InitTitleWidthPercent(int count)
        {
            TitleWithdPercentList = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                // Example: count 4 gives four entries of 0.25.
                TitleWithdPercentList.Add((1 / (double)count));
            }
        }

        /// <summary>
        /// 绑定命令并初始化默认值
        /// </summary>
        private void BindingCommandSetDefault()
        {
            if (_customTitleBar == null) throw new ArgumentException("请在系统调用Loaded事件前，调用SetDataContext方法");
            // An empty list leaves the loop with nothing to do, since no tabs were built.
            if (TitleList == null) return;
            for (int i = 1; i <= TitleList.Count; i++)
            {
                // Index i starts at 1 because child 0 is the highlight border; tab i-1 is at child
                // i.
                var uc = TitleBarCanvas.Children[i] as RadioButton;
                if (uc != null)
                {
                    uc.Command = _customTitleBar.TitleBarCommand;
                    uc.CommandParameter = i - 1;
                    if (i - 1 == _customTitleBar.DefaultSelectedIndex && !_isDefaultOpened)//初始化时设置默认
                    {
                        // Only the first build opens the default tab's page; a resize rebuild
                        // keeps the page shown.
                        _isDefaultOpened = true;
                        _customTitleBar.TitleBarCommand.Execute(i - 1);
                    }
                }
            }
        }

        /// <summary>
        /// 事件方法
        /// </summary>
        private async void UIElement_Click(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton != null)
            {
                int version = ++_clickVersion;
                MoveBackGroundFun(radioButton);//背景色移动
                Recover();//恢复初始状态
                // The 500 ms wait matches the highlight animation, so the chosen tab turns white
                // only once the highlight has arrived under it.
                await Task.Delay(TimeSpan.FromMilliseconds(500));
                if (version != _clickVersion) return;
                ModifyButtonForeground(radioButton);//更改按钮字体颜色
                ModifyCornerRadius(radioButton);//更改背景色边框圆角
                // Storing the index means the next resize rebuild places the highlight and the
                // checked state on this tab.
                ModifyDefaultIndex(radioButton);//修改_pageViewModel.DefaultIndex的值
            }
        }

        /// <summary>
        /// 修改_pageViewModel.DefaultIndex的值
        /// </summary>
        /// <param name="radioButton"></param>
        private void ModifyDefaultIndex(RadioButton radioButton)
        {
            if (radioButton != null)
            {
                var strs = radioButton.Name.Split('_');
                // "RadioButton_2" splits into "RadioButton" and "2", giving 2.
                var result = Convert.ToInt32(strs[1]);
                _customTitleBar.DefaultSelectedIndex = result;
            }
        }

        /// <summary>
        /// 移动背景色效果
        /// </summary>
        private void MoveBackGroundFun(RadioButton radioButton)
        {
            if (radioButton != null)
            {
                double leftBorderMargin = 0;
                var strs = radioButton.Name.Split('_');
                var result = Convert.ToInt32(strs[1]);
                if (result == 0)
                {
                    leftBorderMargin = 0;

                }
                else
                {

                    // Sums the widths of the tabs before the chosen one; since all fractions are
                    // equal, index 2 on a 300-wide canvas with 3 titles gives 100 + 100 = 200, the
                    // same left edge InitRadioButton uses.
                    for (int i = 1; i <= result; i++)
                    {
                        leftBorderMargin += TitleBarCanvas.ActualWidth * TitleWithdPercentList[i];
                    }
                }

                //执行动画  该动画的特点是动画结束之后不会返回，会停在动画最后一帧
                ThicknessAnimation da = new ThicknessAnimation(
                    new Thickness(leftBorderMargin, 0, 0, 0), TimeSpan.FromMilliseconds(500));

                // The highlight is found by position, relying on it being the first child added.
                var border = TitleBarCanvas.Children[0] as Border;

                border?.BeginAnimation(MarginProperty, da);

            }
        }

        /// <summary>
        /// 更改按钮字体颜色
        /// </summary>
        private void ModifyButtonForeground(RadioButton radioButton)
        {

            {
                radioButton.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));

            }

        }

        /// <summary>
        /// 更改背景色边框圆角
        /// </summary>
        private void ModifyCornerRadius(RadioButton radioButton)
        {
            double topLeftCorner = 0;
            double topRightCorner = 0;
            double bottomRightCorner = 0;
            double bottomLeftCorner = 0;
            var strs = radioButton.Name.Split('_');
            var result = Convert.ToInt32(strs[1]);
            // The first tab rounds the left corner on the chosen edge, and the last tab rounds the
            // right corner.
            if (result == 0 && IsTop)//第一个标题在最上部延展
            {
                topLeftCorner = 6;

            }
            if (result >= (TitleList.Count - 1) && IsTop)//最后一个标题在最上部延展
            {
                topRightCorner = 6;

            }
            if (result == 0 && !IsTop)//第一个标题在最下部延展
            {
                bottomLeftCorner = 6;

            }
            if (result >= (TitleList.Count - 1) && !IsTop)//最后一个标题在最下部延展
            {
                bottomRightCorner = 6;

            }
            //更改背景色边框圆角
            var border = (Border)TitleBarCanvas.Children[0];
            // The cast would already throw if child 0 were not a Border, so a non-null border here
            // is the highlight.
            if (border != null)
            {
                border.CornerRadius = new CornerRadius(topLeftCorner, topRightCorner, bottomRightCorner, bottomLeftCorner);
            }

        }

        /// <summary>
        /// 恢复初始状态
        /// </summary>
        private void Recover()
        {

            // Every tab is reset to grey, including the clicked one, which ModifyButtonForeground
            // then turns white after the delay.
            for (int i = 0; i < TitleList.Count; i++)
            {
                var uc = TitleBarCanvas.Children[(i + 1)] as RadioButton;
                if (uc != null)
                {
                    uc.Foreground = new SolidColorBrush(Color.FromRgb(57, 57, 57));
                }
            }

        }
        #endregion
    }
}
