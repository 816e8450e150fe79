/*
 * Shows a list of course entries as a panel that is built in code once the control has loaded.
 * SetDataContext only registers a Loaded handler. When Loaded fires, InitData turns each
 * CurriculumListItemService into a CurriculumDetail with a formatted time range. InitComponent
 * then builds one grid row per entry and puts the grid into BorderDetail. Row heights are star
 * weights, sized so that up to five entries each take a fifth of the height and an empty filler
 * row takes the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using MiroVan.CommonHelper;
using MiroVan.Model.Course;

namespace MiroVan.Teacher.CustomUserControl.Tooltip
{
    /// <summary>
    /// CustomTooltip.xaml 的交互逻辑
    /// </summary>
    public partial class CustomTooltip : UserControl
    {
        public CustomTooltip()
        {
            InitializeComponent();
        }

        public void SetDataContext(List<CurriculumListItemService> curriculumList)
        {
            // The layout is built only when Loaded is raised, so calling this after the control
            // has already loaded shows nothing until Loaded is raised again. Every call adds
            // another handler, and each handler rebuilds the content from its own list.
            this.Loaded += delegate
            {
                InitComponent(curriculumList);
            };

        }

        /// <summary>
        /// 初始化时间线详情数据
        /// </summary>
        private List<CurriculumDetail> InitData(List<CurriculumListItemService> list)
        {
            var result = new List<CurriculumDetail>();
          
            // Input order is kept, so rows appear in list order, and an empty list gives an empty
            // result.
            foreach (var item in list)
            {
                // CourseTimeSpan joins the start and end times as HH:mm, so a class from 08:00 to
                // 08:45 gives "08:00 - 08:45".
                result.Add(new CurriculumDetail()
                {
                    CourseTimeSpan =string.Format("{0} - {1}",Utils.GetDateString(item.classTime,"HH:mm"), Utils.GetDateString(item.endTime,"HH:mm")),
                    Grade = item.gradeName,
                    Subject = item.subjectName,
                    CourseTitle = item.title
                });
            }
            return result;
        }

        /// <summary>
        /// 初始化时间线详情控件
        /// </summary>
        private void InitComponent(List<CurriculumListItemService> curriculumList)
        {
            var result = InitData(curriculumList);
            Grid grid = new Grid();
            int itemMaxCount = 5;
            for (int i = 0; i < result.Count; i++)
            {
                // Each entry's outer row has weight 20, so five entries fill the height exactly
                // and fewer entries are padded by the filler row added after the loop.
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(20, GridUnitType.Star)
                });
                Grid grid_child_container = new Grid();
                grid_child_container.SetValue(Grid.RowProperty, i);
                // The six inner rows weigh 28, 10, 35, 12, 3 and 12, which sum to 100. The time
                // goes in row 0, the details in row 2 and the separator in row 4, and the other
                // rows are gaps.
                grid_child_container.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(28, GridUnitType.Star)
                });
                grid_child_container.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(10, GridUnitType.Star)
                });
                grid_child_container.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(35, GridUnitType.Star)
                });
                grid_child_container.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(12, GridUnitType.Star)
                });
                grid_child_container.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(3, GridUnitType.Star)
                });
                grid_child_container.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(12, GridUnitType.Star)
                });

                // FindResource throws if the key is not found in the application resources, and
                // the "as Style" cast yields null if the resource is not a Style.
                TextBlock textblock_timespan = new TextBlock()
                {
                    Text = result[i].CourseTimeSpan,
                    Style = Application.Current.FindResource("CurricurlumDetailTimeSpanStyle") as Style
                };
                textblock_timespan.SetValue(Grid.RowProperty, 0);

                //详细内容
                StackPanel sp_container = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };
                sp_container.SetValue(Grid.RowProperty, 2);

                Style detail_style = Application.Current.FindResource("CurricurlumDetailContentStyle") as Style;

                TextBlock textblock_grade = new TextBlock()
                {
                    Text = result[i].Grade,
                    Style = detail_style
                };

                TextBlock textblock_subject = new TextBlock()
                {
                    Text = result[i].Subject,
                    Margin = new Thickness(8, 0, 0, 0),
                    Style = detail_style
                };

                // Two-pixel-wide vertical bar that separates the subject from the course title.
                Rectangle rectange_line = new Rectangle()
                {
                    Width = 2,
                    Fill = new SolidColorBrush(Color.FromRgb(118, 197, 208)),
                    Margin = new Thickness(8, 0, 0, 0),
                    Height = 16
                };

                TextBlock textblock_coursetitle = new TextBlock()
                {
                    Text = result[i].CourseTitle,
                    Margin = new Thickness(8, 0, 0, 0),
                    Style = detail_style
                };

                sp_container.Children.Add(textblock_grade);
                sp_container.Children.Add(textblock_subject);
                sp_container.Children.Add(rectange_line);
                sp_container.Children.Add(textblock_coursetitle);

                // One-pixel horizontal separator under each entry, placed in the weight-3 row.
                Rectangle rectangle = new Rectangle()
                {
                    Height = 1,
                    MinWidth = 290,
                    Fill = new SolidColorBrush(Color.FromRgb(242, 242, 242))
                };
                rectangle.SetValue(Grid.RowProperty, 4);

                grid_child_container.Children.Add(sp_container);
                grid_child_container.Children.Add(textblock_timespan);
                grid_child_container.Children.Add(rectangle);

                grid.Children.Add(grid_child_container);
            }
            //此处获取差值
            if (result.Count < itemMaxCount)
            {
                // Dividing by 5.0 keeps the math in floating point. With 2 entries the filler is
                // (5-2)/5.0*100 = 60, so the rows are 20, 20 and 60 and each entry keeps a fifth
                // of the height. With zero entries the filler gets 100, and with five or more no
                // filler is added and the entries share the height equally.
                double height = (((itemMaxCount - result.Count) / 5.0) * 100);
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(height, GridUnitType.Star)
                });
            }
            
            // Assigning Child replaces any grid the border held before.
            BorderDetail.Child = grid;
        }

    }
}
