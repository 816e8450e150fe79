/*
 * Binds the forgotten-password form to its view model and closes the window when a message arrives
 * on TokenForgetPwdProgress.
 */
using MiroVan.CommonHelper;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel;

namespace MiroVan.Teacher
{
    /// <summary>
    /// UserForgetPwdWindow.xaml 的交互逻辑：修改密码成功后关闭，失败时显示原因
    /// </summary>
    public partial class UserForgetPwdWindow
    {
        private readonly UserForgetPwdViewModel _viewModel = new UserForgetPwdViewModel();

        public UserForgetPwdWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;
            // PasswordBox.Password is not a bindable property, so both boxes copy their text into
            // UserInfo on every change.
            PasswordBox.PasswordChanged += (sender, args) => _viewModel.UserInfo.Password = PasswordBox.Password;
            ComfirePwdBox.PasswordChanged += (sender, args) => _viewModel.UserInfo.ComfirePwd = ComfirePwdBox.Password;
            MessengerHelper.MessengerProgress(this, ConfigurationHelper.TokenForgetPwdProgress, (window, model) => window.Close());
        }
    }
}
