/*
 * Hosts the comment management page: one view model instance is both the page's binding context
 * and the custom title bar's, while two static fields hold the three tab captions and a top-level
 * flag.
 */
using System.Collections.Generic;
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.ViewModel.CommentManager;

namespace MiroVan.Teacher.Views.CommentView
{
	public partial class CommentManager
	{
		#region 字段
		/// <summary>
		/// 标题栏集合
		/// </summary>
		public static List<string> TitleBarList = new List<string> {"学员对我的评价", "我对学员的评价", "家长对我的评价"};

		/// <summary>
		/// 是否一级标题栏
		/// </summary>
		public static bool IsTitleBarTop = true;


		private readonly CommentManagerViewModel _commentManagerViewModel = new CommentManagerViewModel();
		#endregion

		#region 构造函数
		public CommentManager()
		{
			InitializeComponent();
			DataContext = _commentManagerViewModel;
			CustomTitleBar.SetDataContext(_commentManagerViewModel);
		}
		#endregion
	}
}
