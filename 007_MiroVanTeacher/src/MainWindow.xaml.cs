/*
 * Hosts the teacher's shell. Five module radio buttons each open a root page in MainFrame, and any
 * sender can push a SiteInfo on MainFrameToken to move the frame. A module click first records its
 * page on SiteMapStack and then sends it, so the Navigated handler rebuilds SiteMapPanel from a
 * stack that already holds the new page. Navigate copies page parameters into
 * Application.Current.Properties. It resolves the URL against either the src root or the page last
 * shown, keeping _currentPageUri as state shared between navigations. Error texts, watermark
 * tooltips and confirmation popups also arrive by message and are marshalled onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MiroVan.CommonHelper;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.Teacher
{
    /// <summary>
    /// 老师主窗口：左侧五个模块的菜单，右侧路径导航（SiteMapPanel）和MainFrameToken导航的主框架
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 各模块的首页
        /// </summary>
        private static readonly Dictionary<MoudelType, string> MoudelPages = new Dictionary<MoudelType, string>
        {
            { MoudelType.CourseCurriculum, "Views/CurriculumManager/MainCurriculum.xaml" },
            { MoudelType.CourseManager, "Views/CourseManager/MainCoursePage.xaml" },
            { MoudelType.QuadeTia, "Views/QuadeTia/HouseKeeperManager.xaml" },
            { MoudelType.CommentCenter, "Views/CommentView/CommentManager.xaml" },
            { MoudelType.DownLoadCenter, "Views/DownLoadCenter/DownLoadManager.xaml" }
        };

        /// <summary>
        /// 本窗口所在的src/：以Views/开头的SiteUrl相对于它
        /// </summary>
        private readonly Uri _rootUri = new Uri("pack://application:,,,/MiroVan.Teacher;component/src/");

        /// <summary>
        /// 主框架当前的页面：其余SiteUrl（DownLoaded.xaml、../CourseManager/ClassRecord.xaml）相对于它
        /// </summary>
        private Uri _currentPageUri;

        public MainWindow()
        {
            InitializeComponent();
            this.MessengerRegister<SiteInfo>(ConfigurationHelper.MainFrameToken, Navigate);
            // Exception texts appear in a MahApps dialog with an empty title, invoked through the
            // application so the handler can be reached from any thread.
            this.MessengerRegister<string>(ConfigurationHelper.TokenExceptionHandler,
                message => Application.Current.Invoke(() => this.ShowMessageAsync("", message)));
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenWaterMarkTooltip,
                model => Application.Current.Invoke(() => WaterMarkTooltipPopup.Show(model)));
            //确认框：确定时执行发送方设置的动作
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenDeletePopup, model =>
            {
                // A sender that already built its popup view model gets it shown as is; otherwise
                // only the ShowMessage text is wrapped in a new one.
                var informationPopupViewModel = model.TransmissionData as InformationPopupViewModel ??
                                                new InformationPopupViewModel { InfomationText = model.ShowMessage };
                Application.Current.Invoke(() => InformationPopup.SetDataContext(informationPopupViewModel));
            });
            //每次导航（含页面中标题栏下的框架）后按SiteMapStack重建路径导航
            Application.Current.Navigated += (sender, args) => SiteMapHost.Content = new SiteMapPanel();
            // Opening the curriculum module on Loaded gives the frame a first page under Views/,
            // which later relative URLs can resolve against.
            Loaded += (sender, args) => MoudelButton_OnClick(CurriculumButton, args);
        }

        /// <summary>
        /// 打开模块首页：作为路径导航的根，经MainFrameToken导航
        /// </summary>
        private void MoudelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Tag must hold a MoudelType that has an entry in MoudelPages, or the cast or the
            // dictionary lookup throws.
            var button = (RadioButton)sender;
            var siteInfo = new SiteInfo
            {
                SiteName = button.Content.ToString(),
                SiteUrl = MoudelPages[(MoudelType)button.Tag],
                Level = SiteMapLevelType.Root,
                MessengerToken = ConfigurationHelper.MainFrameToken
            };
            // Pushed before sending, so the stack already holds this root when the Navigated event
            // rebuilds the path panel.
            SiteMapStack.Current.AddToStack(siteInfo);
            Messenger.Default.Send(siteInfo, ConfigurationHelper.MainFrameToken);
        }

        /// <summary>
        /// 主框架导航：参数写入Application.Current.Properties，供目标页面的ViewModel读取
        /// </summary>
        private void Navigate(SiteInfo siteInfo)
        {
            if (siteInfo.Param != null)
            {
                foreach (var param in siteInfo.Param)
                {
                    // Existing keys are overwritten and none are removed, so values from earlier
                    // navigations stay readable.
                    Application.Current.Properties[param.Key] = param.Value;
                }
            }
            // Any URL not starting with Views/ needs _currentPageUri set by an earlier navigation.
            // Example: "Views/CourseManager/MainCoursePage.xaml" resolves under _rootUri to
            // .../component/src/Views/CourseManager/MainCoursePage.xaml. A following
            // "../CourseManager/ClassRecord.xaml" then resolves against that page to
            // .../src/Views/CourseManager/ClassRecord.xaml.
            _currentPageUri = new Uri(siteInfo.SiteUrl.StartsWith("Views/") ? _rootUri : _currentPageUri, siteInfo.SiteUrl);
            MainFrame.Navigate(_currentPageUri);
        }
    }
}
