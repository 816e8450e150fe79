/*
 * Builds a horizontal breadcrumb from the page names held by the current site-map stack, once,
 * during construction. Each name becomes a styled button whose command passes that name back to
 * the same stack's OnClickedNotify, and a "  >  " text separator sits between neighbouring
 * buttons. The last name is the page now shown, so its button is disabled and cannot be clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// SiteMapPanel.xaml 的交互逻辑
    /// 路径导航面板
    /// </summary>
    public partial class SiteMapPanel : UserControl
    {
        public SiteMapPanel()
        {
            // The command is created before InitControls runs because every button built there
            // shares this one instance.
            _clickCommand = new RelayCommand<string>(name =>
            {
                ViewModel.ViewModelHelper.SiteMapStack.Current.OnClickedNotify(name);
            });
            InitializeComponent();
            InitControls();
        }

        #region Method
        /// <summary>
        /// 初始化控件
        /// </summary>
        public void InitControls()
        {
            // The names are read once here; InitControls appends to the existing children without
            // clearing them, so each call adds another full set.
            var mapNames = ViewModel.ViewModelHelper.SiteMapStack.Current.GetMapNameList();
            try
            {
                foreach (var mapName in mapNames)
                {
                    //按钮
                    Button btn = new Button();
                    btn.Content = mapName;
                    btn.Style = Application.Current.FindResource("SiteMapButton") as Style;
                    if (ViewModel.ViewModelHelper.SiteMapStack.Current == null) throw new ArgumentException(nameof(ViewModel.ViewModelHelper.SiteMapStack.Current));
                    btn.Command = _clickCommand;
                    // The name itself is the parameter, so the stack learns which entry was
                    // clicked by its text.
                    btn.CommandParameter = mapName;
                    // Only the first button gets the 20-unit left indent.
                    if (mapName == mapNames[0])
                        btn.Margin = new Thickness(20, 0, 0, 0);
                    if (mapName == mapNames[mapNames.Count - 1])
                    {
                        btn.IsEnabled = false;
                    }
                    SiteMapSp.Children.Add(btn);

                    //文字
                    if (mapName != mapNames[mapNames.Count - 1])
                    {
                        TextBlock tb = new TextBlock();
                        tb.Text = "  >  ";
                        tb.Style = Application.Current.FindResource("SiteMapTextBlock") as Style;
                        SiteMapSp.Children.Add(tb);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // The exception is logged to the console and rethrown unchanged, so construction
                // still fails.
                throw;
            }

        }
        #endregion

        #region 事件命令绑定

        private ICommand _clickCommand;
        #endregion
    }
}
