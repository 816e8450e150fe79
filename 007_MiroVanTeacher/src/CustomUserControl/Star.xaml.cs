/*
 * Renders a five-star rating control: five star images are laid out in a grid and later looked up
 * again by their generated names "Star_0" to "Star_4". The constructor picks the small or large
 * image set and size, builds the images, then paints them from DefaultChoosedNum. A left click on
 * a star repaints every star up to and including it as filled. It then stores the 1-based count in
 * CurrentChoosedNum and raises ChoosedStartEvent with that count.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MiroVan.Teacher.CustomUserControl
{
    /// <summary>
    /// Star.xaml 的交互逻辑
    /// </summary>
    public partial class Star : UserControl
    {
        private int _defaultChoosedNum;
        /// <summary>
        /// Set on the first click and never reset here, so ImageOnMouseLeave clears the stars only
        /// while nothing has been clicked.
        /// </summary>
        private bool isClicked = false;
        private const int MaxStarNum = 5;
        private const string StarImageControlNameFormat = "Star_{0}";

        #region Property

        /// <summary>
        /// 是否可以选择
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 当前选择的星星数
        /// </summary>
        public int DefaultChoosedNum
        {
            get { return _defaultChoosedNum; }
            set
            {
                // Clamps to the star range, for example 7 becomes 5 and -2 becomes 0.
                if (value > MaxStarNum)
                {
                    _defaultChoosedNum = MaxStarNum;
                }
                else if (value < 0)
                {
                    _defaultChoosedNum = 0;
                }
                else
                {
                    _defaultChoosedNum = value;
                }
            }
        }

        /// <summary>
        /// 当前选择的值
        /// </summary>
        public int CurrentChoosedNum { get; private set; }

        #endregion

        #region Event

        public event EventHandler<int> ChoosedStartEvent;

        #endregion

        /// <summary>
        /// 默认选中图片
        /// </summary>
        private string ChoosedPicUrl = "FilledStart";

        /// <summary>
        /// 默认未选中图片
        /// </summary>
        private string NoChoosedPicUrl = "NoFilledStart";

        /// <summary>
        /// These defaults match the small image set and are overwritten by the constructor in
        /// either branch.
        /// </summary>
        private bool _isSmallImage = true;

        private int width = 17;
        private int height = 16;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Star(bool isEnable = true, int defaultChoosedNum = 0, bool isSmallImage = true)
        {
            InitializeComponent();
            _isSmallImage = isSmallImage;
            IsEnable = isEnable;
            DefaultChoosedNum = defaultChoosedNum;
            CurrentChoosedNum = defaultChoosedNum;
            if (_isSmallImage)
            {
                ChoosedPicUrl = "FilledStart";
                NoChoosedPicUrl = "NoFilledStart";
                width = 17;
                height = 16;
            }
            else
            {
                ChoosedPicUrl = "BigFillStart";
                NoChoosedPicUrl = "BigNotFillStar";
                width = 32;
                height =29;
            }
            // Width, height and the resource keys must be chosen before the images are built.
            // CreateControl must run before InitStarControl, which finds the images by name.
            CreateControl();
            InitStarControl();
        }

        /// <summary>
        /// 创建控件
        /// </summary>
        private void CreateControl()
        {
            var index = 0;
            // Builds nine columns: even columns hold stars Star_0 to Star_4 and odd columns are
            // 10-pixel gaps. For the large set this gives 5 × 32 + 4 × 10 = 200 pixels of width.
            for (var i = 0; i < 9; i++)
            {
                if (i % 2 == 0)
                {
                    StarGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(width, GridUnitType.Pixel)
                    });
                    var image = new Image
                    {
                        Name = string.Format(StarImageControlNameFormat, index++),
                        Width = width,
                        Height = height,
                        Stretch = Stretch.UniformToFill

                    };
                    Grid.SetColumn(image, i);
                    StarGrid.Children.Add(image);
                }
                else
                {
                    StarGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(10, GridUnitType.Pixel)
                    });
                }
            }
        }

        /// <summary>
        /// 根据运行时属性设置星控件的状态
        /// </summary>
        private void InitStarControl()
        {
            var index = 0;
            for (var i = 0; i < MaxStarNum; i++)
            {
                // index counts only the images found, so it matches i when all five exist.
                var image = TreeHelper.FindChild<Image>(StarGrid, string.Format(StarImageControlNameFormat, i.ToString()));
                if (image != null)
                {
                    // A star is filled when its position is below DefaultChoosedNum: with 3, stars
                    // 0, 1 and 2 are filled. FindResource throws if the key cannot be resolved,
                    // and "as" yields null if the resource is not a BitmapImage.
                    image.Source = index < DefaultChoosedNum ? FindResource(ChoosedPicUrl) as BitmapImage : FindResource(NoChoosedPicUrl) as BitmapImage;
                    if (IsEnable)
                    {
                        // Click handlers are attached only if IsEnable is true at construction, so
                        // changing IsEnable afterwards has no effect on clicks.
                        image.MouseLeftButtonDown += ImageOnMouseLeftButtonDown;
                    }
                    index++;
                }
            }
        }

        private void ImageOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            ChoosedEvent(sender, 1);

            //发送：选中消息
            isClicked = true;
            OnChoosedStartEvent(CurrentChoosedNum);
        }

        /// <summary>
        /// 鼠标离开
        /// </summary>
        private void ImageOnMouseLeave(object sender, MouseEventArgs mouseEventArgs)
        {
            if (!isClicked)
            {
                RemoveAllChoosedState(); 

            }
        }

        /// <summary>
        /// 鼠标进入
        /// </summary>
        private void ImageOnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
        }

        /// <summary>
        /// 鼠标选择分数
        /// </summary>
        private void ChoosedEvent(object sender, int type)
        {
            var image = sender as Image;
            if (image != null)
            {
                //清除所有选中状态
                RemoveAllChoosedState();

                // Reads the star position from the text after the underscore: "Star_3" gives 3,
                // fills stars 0 to 3 and, for type 1, sets CurrentChoosedNum to 4.
                var lastIndex = Convert.ToInt32(image.Name.Split('_')[1]);
                for (var i = 0; i <= lastIndex; i++)
                {
                    var starImage = TreeHelper.FindChild<Image>(StarGrid, string.Format(StarImageControlNameFormat, i.ToString()));
                    if (starImage != null)
                    {
                        starImage.Source = FindResource(ChoosedPicUrl) as BitmapImage;
                    }
                }

                // Only type 1 records the choice; any other type just repaints the stars.
                if (type == 1)
                {
                    CurrentChoosedNum = lastIndex + 1;
                }
            }
        }

        /// <summary>
        /// 清除所有选中状态
        /// </summary>
        private void RemoveAllChoosedState()
        {
            // Resets all five stars to the unfilled image before a new selection is drawn.
            for (var i = 0; i < MaxStarNum; i++)
            {
                var starImage = TreeHelper.FindChild<Image>(StarGrid, string.Format(StarImageControlNameFormat, i.ToString()));
                if (starImage != null)
                {
                    starImage.Source = FindResource(NoChoosedPicUrl) as BitmapImage;
                }
            }
        }

        #region Event Method

        protected virtual void OnChoosedStartEvent(int e)
        {
            // The event argument is the 1-based star count, not the zero-based image position.
            ChoosedStartEvent?.Invoke(this, e);
        }

        #endregion
    }
}
