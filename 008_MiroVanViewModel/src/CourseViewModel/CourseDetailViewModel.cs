/*
 * Switches the course detail area between three sub-tabs: details, students and class records. The
 * title bar starts at index 0. Clicks go through TitleBarCommand to OnTitleBarSelected, which
 * first records a sub-title-bar level entry in the shared site map stack and then points the frame
 * at the page. That entry carries the tab index as the course detail state. The constructor loads
 * no page itself; a page appears only once OnTitleBarSelected runs.
 */
namespace MiroVan.ViewModel.CourseViewModel
{
    using System.Collections.Generic;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using CommonHelper;
    using ViewModel.ViewModelHelper;

    public class CourseDetailViewModel : ViewModelBase, ICustomTitleBar
    {
        /// <summary>
        /// TitleBar默认选中的Index
        /// </summary>
        public int DefaultSelectedIndex { get; set; }

        /// <summary>
        /// 菜单title的点击响应命令
        /// </summary>
        public RelayCommand<int> TitleBarCommand { get; set; }

        /// <summary>
        /// 框架路径
        /// </summary>
        private string _frameSource;
        public string TitlebarFrameSource
        {
            get { return this._frameSource; }
            set
            {
                this._frameSource = value;
                this.RaisePropertyChanged(() => this.TitlebarFrameSource);
            }
        }

        public CourseDetailViewModel()
        {
            this.DefaultSelectedIndex = 0;
            this.TitleBarCommand = new RelayCommand<int>(this.OnTitleBarSelected);
        }

        /// <summary>
        /// Public, so it can be called directly as well as through the command. An index outside
        /// 0–2 changes neither the stack nor the frame.
        /// </summary>
        public void OnTitleBarSelected(int index)
        {
            int stackIndex = index;
            switch (stackIndex)
            {
                case 0:
                    this.AddToStack("课程详情", 0, "../CourseManager/CourseDetailInfomation.xaml");
                    this.TitlebarFrameSource = "../CourseManager/CourseDetailInfomation.xaml";
                    break;
                case 1:
                    this.AddToStack("学员", 1, "../CommonView/StudentManager.xaml");
                    this.TitlebarFrameSource = "../CommonView/StudentManager.xaml";
                    break;
                case 2:
                    this.AddToStack("课程记录", 2, "../CourseManager/ClassRecord.xaml");
                    this.TitlebarFrameSource = "../CourseManager/ClassRecord.xaml";
                    break;
            }
        }

        /// <summary>
        /// 将路径添加到栈
        /// </summary>
        /// <param name="name"></param>
        /// <param name="state"></param>
        /// <param name="url"></param>
        private void AddToStack(string name, int state, string url)
        {
            // The tab index is stored as a string under CourseDetailState; for example, the class
            // record tab stores "2". The level marks this as a sub-tab beneath a title-bar entry.
            SiteMapStack.Current.AddToStack(new SiteInfo()
            {
                SiteName = name,
                SiteUrl = url,
                Param = new Dictionary<string, string>()
                {
                    { ConfigurationHelper.CourseDetailState, state.ToString() }
                },
                Level = SiteMapLevelType.SubTitleBarLevel,
                MessengerToken = ConfigurationHelper.MainFrameToken
            });
        }
    }
}
