/*
 * Binds the login view model, keeps the PasswordBox and the model's password in step both ways,
 * and on the login-success message opens the window for the account type and closes itself.
 * Auto-login starts from Loaded.
 */
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.Teacher.Hepler;
using MiroVan.Teacher.StudentView;
using MiroVan.ViewModel;

namespace MiroVan.Teacher
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑：登录成功后按账号类型打开老师主窗口或学生主窗口
    /// </summary>
    public partial class LoginWindow
    {
        private readonly UserLoginViewModel _viewModel = new UserLoginViewModel();

        public LoginWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;
            //PasswordBox不能绑定，密码在此与UserLogin.Password同步
            PasswordBox.Password = _viewModel.UserLogin.Password ?? string.Empty;
            PasswordBox.PasswordChanged += (sender, args) => _viewModel.UserLogin.Password = PasswordBox.Password;
            _viewModel.UserLogin.OnPropertyChanged += (sender, name) =>
            {
                // Compared first, because setting Password raises PasswordChanged, which writes
                // back into the model.
                if (PasswordBox.Password != (_viewModel.UserLogin.Password ?? string.Empty))
                    PasswordBox.Password = _viewModel.UserLogin.Password ?? string.Empty;
            };
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenWhenLoginSuccess, model =>
            {
                // Only a Student account opens StudentMainWindow; any other type opens MainWindow.
                Window mainWindow = (UserAccountType)model.TransmissionData == UserAccountType.Student
                    ? (Window)new StudentMainWindow()
                    : new MainWindow();
                // Set before Close so the new window, not this one, is the application's main
                // window.
                Application.Current.MainWindow = mainWindow;
                mainWindow.Show();
                Close();
            });
            Loaded += (sender, args) =>
            {
                // Runs on Loaded, so the window is already shown when the login command starts.
                if (_viewModel.UserLogin.IsAutoLogin) _viewModel.LoginCommand.Execute(null);
            };
        }

        private void RegisterButton_OnClick(object sender, RoutedEventArgs e)
        {
            new UserRegisterWindow { Owner = this }.ShowDialog();
        }

        private void ForgetPwdButton_OnClick(object sender, RoutedEventArgs e)
        {
            new UserForgetPwdWindow { Owner = this }.ShowDialog();
        }
    }
}
