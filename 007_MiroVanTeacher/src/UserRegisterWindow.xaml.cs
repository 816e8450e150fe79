/*
 * Binds the registration form to its view model and closes the window when a message arrives on
 * TokenRegisterProgress.
 */
using MiroVan.CommonHelper;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel;

namespace MiroVan.Teacher
{
    /// <summary>
    /// UserRegisterWindow.xaml 的交互逻辑：注册成功后关闭，失败时显示原因
    /// </summary>
    public partial class UserRegisterWindow
    {
        private readonly UserRegisterViewModel _viewModel = new UserRegisterViewModel();

        public UserRegisterWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;
            // PasswordBox.Password is not a bindable property, so both boxes copy their text into
            // UserRegister on every change.
            PasswordBox.PasswordChanged += (sender, args) => _viewModel.UserRegister.Password = PasswordBox.Password;
            ComfirePwdBox.PasswordChanged += (sender, args) => _viewModel.UserRegister.ComfirePwd = ComfirePwdBox.Password;
            MessengerHelper.MessengerProgress(this, ConfigurationHelper.TokenRegisterProgress, (window, model) => window.Close());
        }
    }
}
