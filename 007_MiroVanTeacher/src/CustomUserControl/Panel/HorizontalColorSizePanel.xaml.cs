/*
 * A horizontal panel that lets the user pick a stroke color and a stroke size, and reports each
 * choice through the OnColorChanged and OnSizeChanged events. Color swatches are Borders that wrap
 * Rectangles: hovering over one shrinks it, and clicking copies its Fill into the ChoosedColor
 * preview. Size comes from one of two sources. For the Special brush type it is a number from a
 * combo box, passed on unchanged. For the other types it comes from three toggle buttons, whose
 * small/medium/big choice is turned into a thickness based on the brush type stored by
 * SetInitSizeAndCorlor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// HorizontalColorSizePanel.xaml 的交互逻辑
    /// </summary>
    public partial class HorizontalColorSizePanel
    {
        /// <summary>
        /// The numbers offered in the combo box; 12, 16 and 22 are also the Special bucket values
        /// used by SizeToType and TypeToBrushSize.
        /// </summary>
        private readonly List<int> _sizeNumberList = new List<int>() {12, 14, 16, 18, 20, 22};
        /// <summary>
        /// Written only by SetInitSizeAndCorlor; until then it holds the enum's default value.
        /// RaiseOnSizeChanged reads it to turn a toggle choice into a thickness.
        /// </summary>
        private MiroVan.CommonHelper.ScreenBurshType _currentBrBurshType;

        public HorizontalColorSizePanel()
        {
            InitializeComponent();
            NumberSelectedComboBox.ItemsSource = _sizeNumberList;
            NumberSelectedComboBox.SelectedIndex = 0;
        }

        public event EventHandler<System.Windows.Media.Brush>  OnColorChanged;
        public event EventHandler<int> OnSizeChanged;

        private void UIElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Only a Border whose Child is a Rectangle reacts; any other sender is ignored.
            var rect = (sender as Border)?.Child as Rectangle;
            if (rect == null) return;
            // Enter subtracts 4 and leave adds 4 back, so the two handlers must stay paired or the
            // swatch's size drifts.
            rect.Width -= 4;
            rect.Height -= 4;
        }

        private void UIElement_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var rect = (sender as Border)?.Child as Rectangle;
            if (rect == null) return;
            rect.Width += 4;
            rect.Height += 4;
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var rect = (sender as Border)?.Child as Rectangle;
            if (rect == null) return;
            // The preview and the event receive the swatch's own Fill brush.
            ChoosedColor.Fill = rect.Fill;
            RaiseOnColorChanged(rect.Fill);
        }

        private void SizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (button == null) return;

            CommonHelper.BrushSizeType type;
            // The choice depends on the button's XAML name, so a renamed button falls through to
            // the default and reports Small.
            switch (button.Name)
            {
                case "SmallButton":
                    type = CommonHelper.BrushSizeType.Samll;
                    break;
                case "MediumButton":
                    type = CommonHelper.BrushSizeType.Medium;
                    break;
                case "BigButton":
                    type = CommonHelper.BrushSizeType.Big;
                    break;
                default:
                    type = CommonHelper.BrushSizeType.Samll;
                    break;
            }
            // Clearing all three and then checking the clicked one makes the toggles behave as a
            // single-choice group. Clicking an already checked button leaves it checked.
            SetAllToggleButtonUnchenked();
            button.IsChecked = true;
            // The -1 is never used, because RaiseOnSizeChanged reads the size argument only for
            // the Size type.
            RaiseOnSizeChanged(type, -1);
        }

        private void SetAllToggleButtonUnchenked()
        {
            SmallButton.IsChecked = false;
            MediumButton.IsChecked = false;
            BigButton.IsChecked = false;
        }

        /// <summary>
        /// Puts a thickness into a bucket by upper bounds. For example, Pen with 2 passes the
        /// &lt;=3 test and gives Medium, and Mosaic with 8 gives Big. A value above the top bound,
        /// such as Pen with 10, and any unlisted brush type fall back to Small.
        /// </summary>
        private CommonHelper.BrushSizeType SizeToType(CommonHelper.ScreenBurshType screenBurshType, int size)
        {
            CommonHelper.BrushSizeType type;
            switch (screenBurshType)
            {
                case CommonHelper.ScreenBurshType.Pen:
                case CommonHelper.ScreenBurshType.Shape:
                case CommonHelper.ScreenBurshType.Line:
                    if (size <= 1)
                        type = CommonHelper.BrushSizeType.Samll;
                    else if (size <= 3)
                        type = CommonHelper.BrushSizeType.Medium;
                    else if (size <= 7)
                        type = CommonHelper.BrushSizeType.Big;
                    else
                        type = CommonHelper.BrushSizeType.Samll;
                    break;
                case CommonHelper.ScreenBurshType.Mosaic:
                    if (size <= 3)
                        type = CommonHelper.BrushSizeType.Samll;
                    else if (size <= 7)
                        type = CommonHelper.BrushSizeType.Medium;
                    else if (size <= 9)
                        type = CommonHelper.BrushSizeType.Big;
                    else
                        type = CommonHelper.BrushSizeType.Samll;
                    break;
                case CommonHelper.ScreenBurshType.Special:
                    if (size <= 12)
                        type = CommonHelper.BrushSizeType.Samll;
                    else if (size <= 16)
                        type = CommonHelper.BrushSizeType.Medium;
                    else if (size <= 22)
                        type = CommonHelper.BrushSizeType.Big;
                    else
                        type = CommonHelper.BrushSizeType.Samll;
                    break;
                default:
                    type = CommonHelper.BrushSizeType.Samll;
                    break;
            }
            return type;
        }

        /// <summary>
        /// The reverse of SizeToType: each bucket maps to its upper bound, so Mosaic Medium gives
        /// 7, and feeding that back into SizeToType gives Medium again. A type other than Small,
        /// Medium or Big, such as Size, gets the Small value, and an unlisted brush type gets 1.
        /// </summary>
        private int TypeToBrushSize(CommonHelper.ScreenBurshType screenBurshType, CommonHelper.BrushSizeType type)
        {
            int size;
            switch (screenBurshType)
            {
                case CommonHelper.ScreenBurshType.Pen:
                case CommonHelper.ScreenBurshType.Shape:
                case CommonHelper.ScreenBurshType.Line:
                    if (type == CommonHelper.BrushSizeType.Samll)
                        size = 1;
                    else if (type == CommonHelper.BrushSizeType.Medium)
                        size = 3;
                    else if (type == CommonHelper.BrushSizeType.Big)
                        size = 7;
                    else
                        size = 1;
                    break;
                case CommonHelper.ScreenBurshType.Mosaic:
                    if (type == CommonHelper.BrushSizeType.Samll)
                        size = 3;
                    else if (type == CommonHelper.BrushSizeType.Medium)
                        size = 7;
                    else if (type == CommonHelper.BrushSizeType.Big)
                        size = 9;
                    else
                        size = 3;
                    break;
                case CommonHelper.ScreenBurshType.Special:
                    if (type == CommonHelper.BrushSizeType.Samll)
                        size = 12;
                    else if (type == CommonHelper.BrushSizeType.Medium)
                        size = 16;
                    else if (type == CommonHelper.BrushSizeType.Big)
                        size = 22;
                    else
                        size = 12;
                    break;
                default:
                    size = 1;
                    break;
            }
            return size;
        }

        /// <summary>
        /// Any type other than Small or Medium, including Size, checks the Big button.
        /// </summary>
        private void SetCheckedOfSizeButton(CommonHelper.BrushSizeType type)
        {
            SmallButton.IsChecked = false;
            MediumButton.IsChecked = false;
            BigButton.IsChecked = false;

            if (type == CommonHelper.BrushSizeType.Samll)
                SmallButton.IsChecked = true;
            else if (type == CommonHelper.BrushSizeType.Medium)
                MediumButton.IsChecked = true;
            else
                BigButton.IsChecked = true;
        }

        /// <summary>
        /// 设置初始化大小和颜色
        /// </summary>
        /// <param name="brushType">画笔类型</param>
        /// <param name="thickness">笔画粗细</param>
        /// <param name="brush">笔刷</param>
        public void SetInitSizeAndCorlor(CommonHelper.ScreenBurshType brushType, double thickness, Brush brush)
        {
            _currentBrBurshType = brushType;
            // Special shows the numeric combo box and hides the toggles; every other type except
            // Unsreenable does the reverse.
            if (brushType == CommonHelper.ScreenBurshType.Special)
            {
                SizeNumberPanel.Visibility = Visibility.Visible;
                SizeSelectedPanel.Visibility = Visibility.Collapsed;
                SetInitSizeComboBox(thickness);
            }
            else if (brushType == CommonHelper.ScreenBurshType.Unsreenable)
            {
                // Returning here skips SetInitColor and leaves panel visibility as it was,
                // although the brush type has already been stored.
                return;
            }
            else
            {
                SizeNumberPanel.Visibility = Visibility.Collapsed;
                SizeSelectedPanel.Visibility = Visibility.Visible;
                // The thickness is truncated before bucketing, so 3.9 becomes 3 and gives Medium
                // for Pen.
                var sizeType = SizeToType(brushType, (int)thickness);
                SetInitSizeToggleButton(sizeType);
            }
            SetInitColor(brush);
        }

        private void SetInitSizeToggleButton(CommonHelper.BrushSizeType sizeType)
        {
            SetAllToggleButtonUnchenked();
            switch (sizeType)
            {
                case CommonHelper.BrushSizeType.Samll:
                    SmallButton.IsChecked = true;
                    break;
                case CommonHelper.BrushSizeType.Medium:
                    MediumButton.IsChecked = true;
                    break;
                case CommonHelper.BrushSizeType.Big:
                    BigButton.IsChecked = true;
                    break;
                // Size leaves all three toggles unchecked.
                case CommonHelper.BrushSizeType.Size:
                    break;
                default:
                    // Reached only by a value outside the four named members.
                    throw new ArgumentOutOfRangeException(nameof(sizeType), sizeType, null);
            }
        }

        private void SetInitSizeComboBox(double thickness)
        {
            // The cast matters because the items are boxed ints: a double would never equal them.
            // A thickness not in the list, such as 13, matches no item.
            NumberSelectedComboBox.SelectedValue = (int)thickness;
        }

        private void SetInitColor(Brush brush)
        {
            ChoosedColor.Fill = brush;
        }

        protected virtual void RaiseOnColorChanged(System.Windows.Media.Brush e)
        {
            // The handler receives the brush itself as the event argument.
            OnColorChanged?.Invoke(this, e);
        }

        protected virtual void RaiseOnSizeChanged(CommonHelper.BrushSizeType type,int size)
        {
            // Size passes its number through unchanged. Every other type is converted using the
            // stored brush type, so a Medium click while the type is Mosaic raises 7.
            OnSizeChanged?.Invoke(this, type == CommonHelper.BrushSizeType.Size ? size : TypeToBrushSize(_currentBrBurshType, type));
        }

        private void NumberSelectedComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler returns early if the sender is not a ComboBox.
            var combox = sender as ComboBox;
            if (combox == null) return;
            // Convert.ToInt32 returns 0 for null, so a cleared selection reports a size of 0.
            RaiseOnSizeChanged(CommonHelper.BrushSizeType.Size, Convert.ToInt32(combox.SelectedValue));
        }
    }
}
