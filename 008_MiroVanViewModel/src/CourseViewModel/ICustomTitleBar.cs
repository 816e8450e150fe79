/*
 * Contract for a view model with a custom title bar: an int-parameter command and a default
 * selected index.
 */
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.ViewModel.CourseViewModel
{
    public interface ICustomTitleBar
    {
        RelayCommand<int> TitleBarCommand { get; set; }
        int DefaultSelectedIndex { get; set; }
    }
}
