/*
 * Switches between two pages, courseware management and homework management, from a title bar
 * selection. The selected tab index sets the page name and XAML source. The entry is recorded in
 * the site map stack before TitlebarFrameSource changes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MiroVan.CommonHelper;
using MiroVan.ViewModel.CourseViewModel;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.QuadeTia
{
	/// <summary>
	/// 小助手管理类视图
	/// </summary>
	public class HouseKeeperManagerViewModel : ViewModelBase, ICustomTitleBar
	{
		/// <summary>
		/// 显示默认选择的标签页
		/// </summary>
		public int DefaultSelectedIndex { get; set; }

		/// <summary>
		/// 标题栏选择命令
		/// </summary>
		public RelayCommand<int> TitleBarCommand { get; set; }

		/// <summary>
		/// 标题栏下页面链接
		/// </summary>
		private string _titlebarFrameSource;

		/// <summary>
		/// 标题栏下页面链接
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

		public HouseKeeperManagerViewModel()
		{
			DefaultSelectedIndex = 0;

			TitleBarCommand = new RelayCommand<int>(TitleBarChoosed);
		}


		/// <summary>
		/// 标题栏选择执行命令
		/// </summary>
		/// <param name="index"></param>
		private void TitleBarChoosed(int index)
		{
			// Only indexes 0 and 1 are mapped. Any other index leaves the frame source and the
			// site map unchanged.
			switch (index)
			{
				case 0:
					SetFrameSource("课件管理", "CourseWareManager.xaml");
					break;
				case 1:
					SetFrameSource("作业管理", "HouseWorkManager.xaml");
					break;
			}
		}


		/// <summary>
		/// 设置页面路径参数
		/// </summary>
		/// <param name="name"></param>
		/// <param name="source"></param>
		private void SetFrameSource(string name, string source)
		{
			// The site entry is pushed before the source changes. It is recorded as Level2 with
			// the main frame's messenger token and no parameter.
			AddToStack(name, source);

			TitlebarFrameSource = source;
		}
		
		/// <summary>
		/// 增加堆栈
		/// </summary>
		/// <param name="name"></param>
		/// <param name="source"></param>
		private void AddToStack(string name, string source)
		{
			SiteMapStack.Current.AddToStack(new SiteInfo
			{
				SiteName = name,
				SiteUrl = source,
				Param = null,
				Level = SiteMapLevelType.Level2,
				MessengerToken = ConfigurationHelper.MainFrameToken
			});
		}
	}

}
