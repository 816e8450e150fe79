/*
 * Switches the course list between in-progress, upcoming and completed tabs. The constructor
 * restores the selected tab index from the application-wide course state, using 0 when none is
 * stored, and exposes it for the title bar. Clicks arrive through TitleBarCommand. Each selection
 * pushes a title-bar level site map entry, points the frame at the course list page with a state
 * query, and writes a new value back to the course state property. The constructor reads that
 * value as the next default index.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MiroVan.CommonHelper;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.CourseViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// 课程管理ViewModel
    /// </summary>
    public class CourseManagerViewModel : ViewModelBase, ICustomTitleBar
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
        /// 菜单框架路径
        /// </summary>
        private string _titlebarFrameSource;

        public string TitlebarFrameSource
        {
            get { return this._titlebarFrameSource; }
            set 
            {
                this._titlebarFrameSource = value;
                this.RaisePropertyChanged(() => this.TitlebarFrameSource);
            }
        }

        public CourseManagerViewModel()
        {
            if (Application.Current.Properties[ConfigurationHelper.CourseState] != null)
            {
                // Convert.ToInt32 accepts a boxed number or a numeric string. A value of any other
                // form throws here.
                this.DefaultSelectedIndex = Convert.ToInt32(Application.Current.Properties[ConfigurationHelper.CourseState]);
            }
            else
            {
                this.DefaultSelectedIndex = 0;
            }
            this.TitleBarCommand = new RelayCommand<int>(this.TitleBarChoosed);
        }

        /// <summary>
        /// For each tab, the query state is the tab index plus one, so tab 2 loads "state=3". The
        /// stack parameter is the index as a string. CourseState stores the index, which is the
        /// CourseState value the list page reads and the tab the next CourseManagerViewModel selects.
        /// </summary>
        private void TitleBarChoosed(int index)
        {
            int stackIndex = index;
            switch (stackIndex)
            {
                case 0:
                    this.AddToStack("上课中", "0");
                    this.TitlebarFrameSource = "CoursePanelList.xaml?state=1";
                    Application.Current.Properties[ConfigurationHelper.CourseState] = 0;
                    break;
                case 1:
                    this.AddToStack("待上课", "1");
                    this.TitlebarFrameSource = "CoursePanelList.xaml?state=2";
                    Application.Current.Properties[ConfigurationHelper.CourseState] = 1;
                    break;
                case 2:
                    this.AddToStack("已完成", "2");
                    this.TitlebarFrameSource = "CoursePanelList.xaml?state=3";
                    Application.Current.Properties[ConfigurationHelper.CourseState] = 2;
                    break;
            }
        }

        /// <summary>
        /// 将导航信息添加到栈
        /// </summary>
        /// <param name="name"></param>
        /// <param name="state"></param>
        private void AddToStack(string name, string state)
        {
            // The entry always records the main course page rather than the list page. The chosen
            // tab is carried only in the CourseState parameter.
            SiteMapStack.Current.AddToStack(new SiteInfo()
            {
                SiteName = name,
                SiteUrl = "Views/CourseManager/MainCoursePage.xaml",
                Param = new Dictionary<string, string>()
                {
                    { ConfigurationHelper.CourseState, state }
                },
                Level = SiteMapLevelType.TitleBarLevel,
                MessengerToken = ConfigurationHelper.MainFrameToken
            });
        }
    }
}
