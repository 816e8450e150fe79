/*
 * Binds a HistoryCourseWareRecordViewModel and adds one HistoryCourseWareItem control per item
 * view model to CourseWareRecodsPanel.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
using UserControl = System.Windows.Controls.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// HistoryCourseWareRecord.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryCourseWareRecord : UserControl
    {
        private HistoryCourseWareRecordViewModel _viewModel = new HistoryCourseWareRecordViewModel();
        public HistoryCourseWareRecord()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the view model and the DataContext but does not clear CourseWareRecodsPanel, so
        /// a second call adds its items after those of the first call.
        /// </summary>
        public void SetViewModel(HistoryCourseWareRecordViewModel viewModel)
        {
            _viewModel = viewModel;
            this.DataContext = _viewModel;

            foreach (HistoryCourseWareItemViewModel itemViewModel in _viewModel.HistoryCourseWareItemViewModels)
            {
                HistoryCourseWareItem item = new HistoryCourseWareItem();
                item.SetViewModel(itemViewModel);
                CourseWareRecodsPanel.Children.Add(item);
            }
        }
    }
}
