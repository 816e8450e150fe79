/*
 * Runs ApplicationStart.OnStart before base.OnStartup, so initialization finishes before Startup
 * handlers and the startup window run.
 */
using System.Windows;
using MiroVan.Infrastructure;

namespace MiroVan.Teacher
{
    /// <summary>
    /// App.xaml 的交互逻辑：先初始化（依赖注入、AutoMapper、配置、表情），再打开登录窗口（StartupUri）
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            ApplicationStart.OnStart();
            base.OnStartup(e);
        }
    }
}
