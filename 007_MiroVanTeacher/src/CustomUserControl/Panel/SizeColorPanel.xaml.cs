/*
 * Lets the user pick a color and one of three sizes for a drawing tool, and writes each choice
 * into the ToolKit it was given. The constructor seeds the preview swatch and the checked size
 * button from the ToolKit's current brush and size. It maps the numeric size to Small, Medium or
 * Big according to the tool type. Clicking a color rectangle or a size button updates the ToolKit
 * first and then raises OnSelectedChanged, so listeners read the new values. Sizes per tool type
 * are fixed: Ball, Pencil and Pen use 1/3/7, Eraser uses 3/7/9 and Ink uses 12/16/22.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using MiroVan.CommonHelper;
using MiroVan.Teacher.CustomUserControl.window;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// SizeColorPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SizeColorPanel : UserControl
    {
        /// <summary>
        /// Held by reference from the caller, so the panel changes its Brush and Size in place.
        /// </summary>
        public ToolKit ToolKit { get; private set; }
        /// <summary>
        /// Set once at construction; it selects which size table both converters use.
        /// </summary>
        private readonly ScreenBurshType _screenBurshType;
        /// <summary>
        /// Raised after every color or size pick, once ToolKit already holds the new value.
        /// </summary>
        public event EventHandler OnSelectedChanged;

        public SizeColorPanel(ScreenBurshType screenBurshType, ToolKit toolKit)
        {
            InitializeComponent();
            _screenBurshType = screenBurshType;
            ToolKit = toolKit;
            // Must follow InitializeComponent, because it writes to the named XAML elements.
            InitControls(screenBurshType, toolKit);
        }

        /// <summary>
        ///     初始化控件 大小、颜色
        /// </summary>
        /// <param name="screenBurshType"></param>
        /// <param name="toolKit"></param>
        private void InitControls(ScreenBurshType screenBurshType, ToolKit toolKit)
        {
            this.ChoosedColor.Fill = toolKit.Brush;
            // Example: an Eraser with Size 5 fails size<=3 and passes size<=7, so it maps to
            // Medium and MediumButton starts checked.
            var size = SizeToType(screenBurshType, toolKit.Size);
            SetCheckedOfSizeButton(size);
        }

        #region 事件

        /// <summary>
        ///  鼠标覆盖 颜色块变小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The hover handler expects a Border wrapping the swatch rectangle; any other sender
            // or child is ignored.
            var child = (sender as Border)?.Child as Rectangle;
            if (child != null)
            {
                // This shrinks the swatch by 5 on enter, and the leave handler grows it by 5, so
                // the two handlers must stay paired for the swatch to return to its original size.
                child.Width -= 5;
                child.Height -= 5;
            }
        }

        /// <summary>
        ///  鼠标离开 颜色块恢复
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseLeave(object sender, MouseEventArgs e)
        {
            var child = (sender as Border)?.Child as Rectangle;
            if (child != null)
            {
                child.Width += 5;
                child.Height += 5;
            }
        }

        /// <summary>
        ///  鼠标点击 颜色被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the hover handlers, this one expects the Rectangle itself as the sender. The
            // chosen fill is copied to the preview swatch and then into ToolKit.Brush.
            var child = sender as Rectangle;
            if (child != null)
            {
                this.ChoosedColor.Fill = child.Fill;
                ToolKit.Brush = this.ChoosedColor.Fill;
                // Fires after ToolKit is updated, so listeners see the new brush.
                OnOnSelectedChanged();
            }
        }

        /// <summary>
        ///   大小按钮 被选中
        ///   单选按钮组中只有一个会被选中 即只有一个会被Checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            if (toggleButton != null)
            {
                BrushSizeType type;
                // The button's XAML Name decides the size class, so renaming a button in XAML
                // changes this mapping; an unknown name falls back to Small.
                switch (toggleButton.Name)
                {
                    case "SmallButton":
                        type = BrushSizeType.Small;
                        break;
                    case "MediumButton":
                        type = BrushSizeType.Medium;
                        break;
                    case "BigButton":
                        type = BrushSizeType.Big;
                        break;
                    default:
                        type = BrushSizeType.Small;
                        break;
                }
                // Example: MediumButton on an Ink tool gives 16, which is written straight into
                // ToolKit.Size.
                var size = TypeToBrushSize(_screenBurshType, type);
                this.ToolKit.Size = size;

                // Clears all three buttons and then checks only the clicked one, so exactly one
                // stays checked even when the click had just toggled it off.
                SetAllToggleButtonUnchenked();
                toggleButton.IsChecked = true;
                OnOnSelectedChanged();
            }
        }

        /// <summary>
        ///  设置ToggleButton的Ischeck属性为fase
        /// </summary>
        private void SetAllToggleButtonUnchenked()
        {
            this.SmallButton.IsChecked = false;
            this.MediumButton.IsChecked = false;
            this.BigButton.IsChecked = false;
        }

        #endregion 事件

        #region 笔刷大小转换

        /// <summary>
        ///  笔刷大小当前值  转换成类型（small、medium、big）
        /// </summary>
        /// <param name="screenBurshType"></param>
        /// <returns></returns>
        private BrushSizeType SizeToType(ScreenBurshType screenBurshType, int size)
        {
            // Thresholds are upper bounds tested in ascending order and match the values
            // TypeToBrushSize produces. Sizes above the Big bound, and tool types not listed, fall
            // back to Small. Example: Pen size 2 fails size<=1 and passes size<=3, giving Medium.
            switch (screenBurshType)
            {
                case ScreenBurshType.Ball:
                case ScreenBurshType.Pencil:
                case ScreenBurshType.Pen:
                    if (size <= 1)
                    {
                        return BrushSizeType.Small;
                    }
                    if (size <= 3)
                    {
                        return BrushSizeType.Medium;
                    }
                    if (size <= 7)
                    {
                        return BrushSizeType.Big;
                    }
                    return BrushSizeType.Small;
                case ScreenBurshType.Eraser:
                    if (size <= 3)
                    {
                        return BrushSizeType.Small;
                    }
                    if (size <= 7)
                    {
                        return BrushSizeType.Medium;
                    }
                    if (size <= 9)
                    {
                        return BrushSizeType.Big;
                    }
                    return BrushSizeType.Small;
                case ScreenBurshType.Ink:
                    if (size <= 12)
                    {
                        return BrushSizeType.Small;
                    }
                    if (size <= 16)
                    {
                        return BrushSizeType.Medium;
                    }
                    if (size <= 22)
                    {
                        return BrushSizeType.Big;
                    }
                    return BrushSizeType.Small;
                default:

                    return BrushSizeType.Small;
            }
        }

        /// <summary>
        ///  类型（small、medium、big） 转换成 笔刷大小 
        /// </summary>
        /// <param name="screenBurshType"></param>
        /// <returns></returns>
        private int TypeToBrushSize(ScreenBurshType screenBurshType, BrushSizeType type)
        {
            // This is the inverse of SizeToType and returns the representative size of each class
            // for the tool, so converting a size here and back keeps the same class. Unmatched
            // classes return the Small value, and unlisted tool types return 1.
            switch (screenBurshType)
            {
                case ScreenBurshType.Ball:
                case ScreenBurshType.Pencil:
                case ScreenBurshType.Pen:
                    if (type == BrushSizeType.Small)
                    {
                        return 1;
                    }
                    if (type == BrushSizeType.Medium)
                    {
                        return 3;
                    }
                    if (type == BrushSizeType.Big)
                    {
                        return 7;
                    }
                    return 1;
                case ScreenBurshType.Eraser:
                    if (type == BrushSizeType.Small)
                    {
                        return 3;
                    }
                    if (type == BrushSizeType.Medium)
                    {
                        return 7;
                    }
                    if (type == BrushSizeType.Big)
                    {
                        return 9;
                    }
                    return 3;
                case ScreenBurshType.Ink:
                    if (type == BrushSizeType.Small)
                    {
                        return 12;
                    }
                    if (type == BrushSizeType.Medium)
                    {
                        return 16;
                    }
                    if (type == BrushSizeType.Big)
                    {
                        return 22;
                    }
                    return 12;
                default:
                    return 1;
            }
        }

        #endregion 笔刷大小转换

        #region 小按钮、中按钮、大按钮的底部bool
        /// <summary>
        ///  根据类型（enum）设置 单选按钮中，对应的选项被选中
        ///  即 设置单选按钮中某一项的IsChecked属性为true
        /// </summary>
        /// <param name="type"></param>
        private void SetCheckedOfSizeButton(BrushSizeType type)
        {
            // Resets all three buttons before checking one, so the result never depends on the
            // previous state.
            this.SmallButton.IsChecked = false;
            this.MediumButton.IsChecked = false;
            this.BigButton.IsChecked = false;

            switch (type)
            {
                case BrushSizeType.Small:
                    this.SmallButton.IsChecked = true;
                    break;
                case BrushSizeType.Medium:
                    this.MediumButton.IsChecked = true;
                    break;
                // Any value other than Small or Medium, including Big, checks BigButton.
                default:
                    this.BigButton.IsChecked = true;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Subclasses may override this. The null-conditional invoke skips the call when no handler
        /// is attached.
        /// </summary>
        protected virtual void OnOnSelectedChanged()
        {
            OnSelectedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
