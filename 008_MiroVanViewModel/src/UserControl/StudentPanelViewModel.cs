/*
 * Holds the data item and border thickness for one student panel. It raises a change notification
 * whenever either value is replaced, so the bound panel redraws.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using MiroVan.Model.Student;

namespace MiroVan.ViewModel.UserControl
{
    /// <summary>
    /// 学员控件面板viewmodel
    /// </summary>
    public class StudentPanelViewModel:ViewModelBase
    {
        private StudentPanelItem _studentPanelItem;
        private Thickness _panelBorderThickness;

        public StudentPanelItem StudentPanelItem
        {
            get { return _studentPanelItem; }
            set
            {
                _studentPanelItem = value;
                RaisePropertyChanged(()=>StudentPanelItem);
            }
        }

        public Thickness PanelBorderThickness
        {
            get { return _panelBorderThickness; }
            set
            {
                _panelBorderThickness = value;
                RaisePropertyChanged(()=>PanelBorderThickness);
            }
        }

        /// <summary>
        /// This command takes a string parameter and is not created here. The code that builds the
        /// panel assigns it through the public setter, and until then it is null.
        /// </summary>
        public RelayCommand<string> CommentCommand { get; set; }

    }
}
