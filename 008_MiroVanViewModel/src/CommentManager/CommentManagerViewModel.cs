/*
 * Switches the comment management area between three pages chosen by a tab index. TitleBarCommand
 * maps index 0, 1 or 2 to a page file and a title. It records that pair in the shared site map
 * history at level two, then sets TitlebarFrameSource, which raises change notification for
 * binding. Indexes outside 0 to 2 do nothing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MiroVan.ViewModel.CourseViewModel;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.CommonHelper;

namespace MiroVan.ViewModel.CommentManager
{
    /// <summary>
    /// 评论管理
    /// </summary>
    public class CommentManagerViewModel : ViewModelBase, ICustomTitleBar
    {
        private string _titlebarFrameSource;
        /// <summary>
        /// 评论管理默认tabIndex
        /// </summary>
        public int DefaultSelectedIndex { get; set; }

        /// <summary>
        /// TitleBar跳转命令
        /// </summary>
        public RelayCommand<int> TitleBarCommand { get; set; }

        /// <summary>
        /// TitleBar页面跳转
        /// </summary>
        public string TitlebarFrameSource
        {
            get { return _titlebarFrameSource; }
            set
            {
                _titlebarFrameSource = value;
                RaisePropertyChanged(() => TitlebarFrameSource);
            }
        }

        public CommentManagerViewModel()
        {
            // Tab 0 starts selected, but the constructor only sets the index and loads no page, so
            // nothing is recorded in the history until the command runs.
            DefaultSelectedIndex = 0;
            this.TitleBarCommand = new RelayCommand<int>(TitleBarChoosed);
        }

        private void TitleBarChoosed(int index)
        {
            // For example, index 1 records "我对学员的评价" with MeToStudentComment.xaml and then shows
            // that page. Any other index leaves the source and the history unchanged.
            switch (index)
            {
                case 0:
                    SetFrameSource("学员对我的评价", "StudentToMeComment.xaml");
                    break;
                case 1:
                    SetFrameSource("我对学员的评价", "MeToStudentComment.xaml");
                    break;
                case 2:
                    SetFrameSource("家长对我的评价", "ParentsToMeComment.xaml");
                    break;
            }
        }

        /// <summary>
        /// 评论管理页面跳转
        /// </summary>
        /// <param name="name"></param>
        /// <param name="source"></param>
        private void SetFrameSource(string name, string source)
        {
            // The history entry is added before the source changes, so it already exists when the
            // property change notification is raised.
            AddToStack(name, source);
            this.TitlebarFrameSource = source;
        }

        /// <summary>
        /// 页面跳转历史栈
        /// </summary>
        /// <param name="name"></param>
        /// <param name="source"></param>
        private void AddToStack(string name, string source)
        {
            // Each tab switch records an entry with no parameter, level two and the main frame
            // messenger token.
            SiteMapStack.Current.AddToStack(new SiteInfo()
            {
                SiteName = name,
                SiteUrl = source,
                Param = null,
                Level = SiteMapLevelType.LEVEL_2,
                MessengerToken = ConfigurationHelper.MainFrameToken
            });
        }
    }
}
