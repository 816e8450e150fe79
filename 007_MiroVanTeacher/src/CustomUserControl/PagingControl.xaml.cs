/*
 * Provides four paging buttons that all run one caller-supplied command, each passing a different
 * PagingType so one handler can tell them apart, while the bound PagingInfo supplies the values
 * the XAML shows.
 */
using System.Windows.Controls;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.Model.Course;

namespace MiroVan.Teacher.CustomUserControl
{
    /// <summary>
    /// PagingControl.xaml 的交互逻辑
    /// </summary>
    public partial class PagingControl : UserControl
    {
        private PagingInfo PagingInfo;

        public PagingControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Call this after construction, because until then the buttons have no command; calling it
        /// again rebinds the buttons to the new info and command.
        /// </summary>
        public void SetDataContext(PagingInfo pagingInfo, ICommand command)
        {
            PagingInfo = pagingInfo;
            this.DataContext = PagingInfo;
            FirstPageButton.Command = command;
            FirstPageButton.CommandParameter = PagingType.First;
            NextPageButton.Command = command;
            NextPageButton.CommandParameter = PagingType.Next;
            LastPageButton.Command = command;
            LastPageButton.CommandParameter = PagingType.Last;
            FinalPageButton.Command = command;
            FinalPageButton.CommandParameter = PagingType.Final;
        }
    }
}
