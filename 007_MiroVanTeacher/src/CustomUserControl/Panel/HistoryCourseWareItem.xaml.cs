/*
 * Item view for one history courseware entry; SetViewModel gives it the
 * HistoryCourseWareItemViewModel its XAML bindings read.
 */
using System.Windows.Controls;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// HistoryCourseWareItem.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryCourseWareItem : UserControl
    {
        public HistoryCourseWareItem()
        {
            InitializeComponent();
        }

        public void SetViewModel(HistoryCourseWareItemViewModel viewModel)
        {
            // Replacing DataContext re-evaluates every binding against the new view model.
            DataContext = viewModel;
        }
    }
}
