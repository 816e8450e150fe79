using System.Windows.Input;

namespace MiroVan.ViewModel.ViewModelHelper
{
    /// <summary>
    /// Contract for a view model that exposes a settable command used for cancelling.
    /// </summary>
    public interface ICancelable
    {
        ICommand CancelCommand { set; get; }
    }
}
