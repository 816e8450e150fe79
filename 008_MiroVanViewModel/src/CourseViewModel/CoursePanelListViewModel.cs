/*
 * Loads one page of courses at a time, filtered by a course state read from application
 * properties, and gives the view commands for paging and for opening a course. The constructor
 * reads the state and builds a paging provider whose status parameter comes from that state. No
 * data is fetched until SetCurrentPageSize or a paging command runs. Every fetch goes through
 * GetData, which replaces CouseList and recomputes TotalPageCount from the provider's total.
 * Clicking an item pushes a detail page onto the site map stack, stores the course id in
 * application properties, and messages the main frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.Model.Course;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using System.Windows;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.Services.PagingStrategy;

namespace MiroVan.ViewModel.CourseViewModel
{
    /// <summary>
    /// 课程面板
    /// </summary>
    public class CoursePanelListViewModel : ViewModelBase
    {
        /// <summary>
        /// 课程列表
        /// </summary>
        private List<CourseListItem> _couseList;

        /// <summary>
        /// 分页信息
        /// </summary>
        private PagingInfo _pagingInfo;

        private readonly IPagingService _pagingService;
        
        /// <summary>
        /// 课程状态
        /// </summary>
        private readonly int _state;

        /// <summary>
        /// Built once in InitData with fixed parameters. Its DataTotalCount after a fetch is what
        /// GetData uses for the page count.
        /// </summary>
        private PagingDataProvider<CourseListItem> _pagingProviderInfo;

        public List<CourseListItem> CouseList
        {
            get { return _couseList; }
            set
            {
                _couseList = value;
                RaisePropertyChanged(() => CouseList);
            }
        }

        public PagingInfo PagingInfo
        {
            get { return _pagingInfo; }
            set
            {
                _pagingInfo = value;
                RaisePropertyChanged(() => PagingInfo);
            }
        }

        /// <summary>
        /// 分页命令
        /// </summary>
        public System.Windows.Input.ICommand PagingCommand { set; get; }

        /// <summary>
        /// 点击命令
        /// </summary>
        public System.Windows.Input.ICommand ClickCommand { set; get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CoursePanelListViewModel()
        {
            // Convert.ToInt32 turns a missing (null) property into 0, so an unset state behaves
            // like state 0.
            _state = Convert.ToInt32(Application.Current.Properties[ConfigurationHelper.CourseState]);

            _pagingService = new CouseItemPaging();

            PagingInfo = new PagingInfo();

            // Must run after _state and _pagingService are assigned, because CreateParam reads
            // _state and the provider is given the service.
            InitData();

            PagingCommand = new RelayCommand<PagingType>(async type => await OnPageIndexChanged(type));

            ClickCommand = new RelayCommand<string>(OnClickedItem);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            var param = CreateParam();

            _pagingProviderInfo = new PagingDataProvider<CourseListItem>(_pagingService, param);
        }

        /// <summary>
        /// 创造参数
        /// </summary>
        /// <returns></returns>
        private KeyValuePair<string, string>[] CreateParam()
        {
            var param = new List<KeyValuePair<string, string>>();

            // Maps state 0, 1 and 2 to status "1", "2" and "3". Any other state adds nothing, so
            // an empty array is returned.
            switch (_state)
            {
                case 0:

                    param.Add(new KeyValuePair<string, string>("status", "1"));

                    break;
                case 1:

                    param.Add(new KeyValuePair<string, string>("status", "2"));

                    break;
                case 2:

                    param.Add(new KeyValuePair<string, string>("status", "3"));

                    break;
            }

            return param.ToArray();
        }

        /// <summary>
        /// 获取课程接口
        /// </summary>
        /// <returns></returns>
        private async Task GetData()
        {
            // Fetches with the PageIndex and PageSize current at call time, so callers must set
            // these first.
            await CommandWrapper.Wrapper(() => _pagingProviderInfo.GetPaingDataAsync(PagingInfo.PageIndex, PagingInfo.PageSize), model =>
            {
                if (model.Success)
                {
                    CouseList = model.Result;

                    // Dividing by a double avoids integer division. For example, 23 items at page
                    // size 10 gives 2.3, which is rounded up to 3 pages rather than truncated to
                    // 2.
                    PagingInfo.TotalPageCount = (int) Math.Ceiling(_pagingProviderInfo.DataTotalCount / Convert.ToDouble(PagingInfo.PageSize));
                }
                else
                {
                    // A failed result is turned into an exception carrying the provider's Reason,
                    // raised inside the callback.
                    throw new Exception(model.Reason);
                }
            });
        }

        /// <summary>
        /// 设置当前页中显示的条数并重新获取数据
        /// </summary>
        /// <param name="currentPageSize"></param>
        /// <returns></returns>
        public async Task SetCurrentPageSize(int currentPageSize)
        {
            // With no list yet, this is the first-load path. It sets the size, resets to page 1
            // and always fetches, even if the size is unchanged.
            if (CouseList == null || CouseList.Count <= 0)
            {
                PagingInfo.PageSize = currentPageSize;
                PagingInfo.PageIndex = 1;

                await GetData();
            }
            else if (currentPageSize != PagingInfo.PageSize)
            {
                PagingInfo.PageSize = currentPageSize;

                await GetData();
            }
        }

        /// <summary>
        /// 当页码发生改变后
        /// </summary>
        /// <param name="type"></param>
        private async Task OnPageIndexChanged(PagingType type)
        {
            // Down and Up shift the current index by one. Final uses the TotalPageCount computed
            // by the last GetData, so it relies on a previous successful load.
            switch (type)
            {
                case PagingType.First:
                    PagingInfo.PageIndex = 1;
                    break;
                case PagingType.Down:
                    PagingInfo.PageIndex++;
                    break;
                case PagingType.Up:
                    PagingInfo.PageIndex--;
                    break;
                case PagingType.Final:
                    PagingInfo.PageIndex = PagingInfo.TotalPageCount;
                    break;
            }

            // The refresh message is sent only after the new page has been awaited.
            await GetData();

            //刷新
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.RefreshCourseListToken);
        }

        /// <summary>
        /// 当点击后
        /// </summary>
        /// <param name="id"></param>
        private void OnClickedItem(string id)
        {
            var siteUrl = @"Views/CourseManager/CourseDetail.xaml";

            // An id not in the current page leaves everything unchanged and sends no message.
            var model = CouseList.FirstOrDefault(s => s.Id.Equals(id));

            if (model != null)
            {
                var siteInfo = new SiteInfo()
                {
                    SiteName = model.CourseTitle,
                    SiteUrl = siteUrl,
                    Param = new Dictionary<string, string>() { { ConfigurationHelper.CourseDetailId, id } },
                    Level = SiteMapLevelType.Second,
                    MessengerToken = ConfigurationHelper.MainFrameToken
                };

                SiteMapStack.Current.AddToStack(siteInfo);

                Application.Current.Properties[ConfigurationHelper.CourseDetailId] = id;

                var listItem = this.CouseList.FirstOrDefault(s => s.Id.Equals(id));

                // Only a course about to start stores NextCouseTime. For any other course, an
                // earlier TimeToCourse value stays in the properties.
                if (listItem != null && listItem.CourseState == CourseState.GoingToStart)
                {
                    Application.Current.Properties[ConfigurationHelper.TimeToCourse] = listItem.NextCouseTime;
                }

                // The stack and the properties are updated before this send, so they are already
                // in place when the main frame receives the message.
                Messenger.Default.Send(siteInfo, ConfigurationHelper.MainFrameToken);
            }
        }
    }
}
