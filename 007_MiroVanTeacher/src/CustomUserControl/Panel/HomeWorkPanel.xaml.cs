/*
 * Builds a homework view: SetDataContext waits for Loaded, binds the view model, then adds one
 * HomeWorkItemPanel per student upload to ContentPanel.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// HomeWorkPanel.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkPanel : UserControl
    {
        public HomeWorkPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(HomeWorkPanelViewModel homeWorkPanel)
        {
            // Declared as null first so the lambda can refer to itself and unsubscribe.
            RoutedEventHandler handler = null;
            handler = (sender, args) =>
            {
                // Removing the handler before doing the work means a later reload does not append
                // a second set of item panels.
                Loaded -= handler;
                DataContext = homeWorkPanel;
                foreach (var item in homeWorkPanel.HomeWorkModel.StudentHomeWorkUploadModels)
                {
                    var homeWorkItemPanel = new HomeWorkItemPanel();
                    homeWorkItemPanel.SetViewModel(item);
                    ContentPanel.Children.Add(homeWorkItemPanel);
                }
            };
            Loaded += handler;
        }
    }
}
