/*
 * Switches the download area between the downloaded tab and the in-progress tab. The constructor
 * reads the saved download state from the application-wide properties, uses 1 when none is stored,
 * and selects that tab; later clicks arrive through TitleBarCommand. Each selection sets the two
 * selection flags so that only one is true. It then records a title-bar level entry in the shared
 * site map stack under the main frame token, and finally points TitlebarFrameSource at the
 * matching page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.ViewModel.DownLoad
{
    using System;
    using System.Windows;
    using CommonHelper;
    using ViewModelHelper;

    /// <summary>
    /// 下载管理
    /// </summary>
    public class DownLoadManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// 标题菜单框架路径
        /// </summary>
        private string _titlebarFrameSource;

        /// <summary>
        /// Page shown in the tab frame. It is set only after the site map entry is pushed, so the
        /// navigation record exists before the view changes.
        /// </summary>
        public string TitlebarFrameSource
        {
            get { return this._titlebarFrameSource; }
            set
            {
                this._titlebarFrameSource = value;
                this.RaisePropertyChanged(() => this.TitlebarFrameSource);
            }
        }

        /// <summary>
        /// 是否已经下载菜单选中
        /// </summary>
        private bool _isDownLoadSelected;
        /// <summary>
        /// Always set together with IsDownLoadingSelected by TitleBarChoosed, so at most one tab
        /// shows as selected.
        /// </summary>
        public bool IsDownLoadSelected
        {
            get { return this._isDownLoadSelected; }
            set
            {
                this._isDownLoadSelected = value;
                this.RaisePropertyChanged(() => this.IsDownLoadSelected);
            }
        }

        /// <summary>
        /// 是否下载中菜单选中
        /// </summary>
        private bool _isDownLoadingSelected;
        public bool IsDownLoadingSelected
        {
            get { return this._isDownLoadingSelected; }
            set
            {
                this._isDownLoadingSelected = value;
                this.RaisePropertyChanged(() => this.IsDownLoadingSelected);
            }
        }

        /// <summary>
        /// 菜单title的点击响应命令
        /// </summary>
        public RelayCommand<DownLoadChoosed> TitleBarCommand { get; set; }

        public DownLoadManagerViewModel()
        {
            // The stored value goes through Convert.ToInt32 and is cast to DownLoadChoosed with no
            // range check. A value matching neither case leaves both flags false and no frame
            // source set.
            var index = Application.Current.Properties[ConfigurationHelper.DownloadState] == null ? 1 : Convert.ToInt32(Application.Current.Properties[ConfigurationHelper.DownloadState]);
            // The first selection runs before the command exists and takes the same path as a
            // click, so it also pushes a site map entry.
            this.TitleBarChoosed((DownLoadChoosed) index);
            this.TitleBarCommand = new RelayCommand<DownLoadChoosed>(this.TitleBarChoosed);
        }

        /// <summary>
        /// 菜单title被选中
        /// </summary>
        /// <param name="index"></param>
        private void TitleBarChoosed(DownLoadChoosed index)
        {
            // The choice is kept, so the centre opens on this tab next time.
            Application.Current.Properties[ConfigurationHelper.DownloadState] = (int)index;
            // Values other than the two handled members change nothing, which keeps the previous
            // selection and frame.
            switch (index)
            {
                case DownLoadChoosed.IsDownLoaded:
                    this.IsDownLoadingSelected = false;
                    this.IsDownLoadSelected = true;
                    this.SetFrameSource("已下载", "DownLoaded.xaml");
                    break;
                case DownLoadChoosed.IsDownLoading:
                    this.IsDownLoadingSelected = true;
                    this.IsDownLoadSelected = false;
                    this.SetFrameSource("正在下载", "DownLoading.xaml");
                    break;
            }
        }

        /// <summary>
        /// 设置框架路径，并添加到栈
        /// </summary>
        /// <param name="name"></param>
        /// <param name="source"></param>
        private void SetFrameSource(string name, string source)
        {
            // The stack entry is recorded first, then the bound frame source changes.
            this.AddToStack(name, source);
            this.TitlebarFrameSource = source;
        }

        /// <summary>
        /// 将路径添加到栈
        /// </summary>
        /// <param name="name"></param>
        /// <param name="source"></param>
        private void AddToStack(string name, string source)
        {
            // Param is null because these pages take no parameters. The main frame token addresses
            // the entry to the main frame.
            SiteMapStack.Current.AddToStack(new SiteInfo()
            {
                SiteName = name,
                SiteUrl = source,
                Param = null,
                Level = SiteMapLevelType.TitleBarLevel,
                MessengerToken = ConfigurationHelper.MainFrameToken
            });
        }
    }
}
