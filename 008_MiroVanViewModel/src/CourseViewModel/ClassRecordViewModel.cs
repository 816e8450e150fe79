/*
 * Builds the numbered, striped rows of a paged list of class records for the current course. The
 * constructor reads the course id from the application-wide properties. It then creates a
 * PagingViewModel with a fixed filter (courseId, asc=false, status=2) and a callback. On a
 * successful load, the callback stores that page's records and the total count. InitData awaits
 * the page load and turns the stored records into ClassRecordPanelViewModel rows, so rows exist
 * only after InitData has completed.
 */
namespace MiroVan.ViewModel.CourseViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CommonHelper;
    using GalaSoft.MvvmLight;
    using Model.Course;
    using Services.PagingStrategy;
    using UserControl;
    using System.Windows.Input;
    using System.Windows;
    using ViewModel.ViewModelHelper;

    /// <summary>
    /// 日课目录
    /// </summary>
    public class ClassRecordViewModel : ViewModelBase
    {
        /// <summary>
        /// A public field with no change notification. It is rebuilt by every InitData call and
        /// stays null before the first one, so a view must read it after InitData finishes.
        /// </summary>
        public List<ClassRecordPanelViewModel> ClassRecordPanelViewModels;

        /// <summary>
        /// 签到记录数据
        /// </summary>
        private List<ClassRecordModel> _classRecord;

        /// <summary>
        /// 分页ViewModel
        /// </summary>
        public PagingViewModel<ClassRecordModel> PagingViewModel { get; set; }

        /// <summary>
        /// 总数据条数
        /// </summary>
        private int _totalDataCount;
        /// <summary>
        /// Copied from PagingInfo in the paging callback, not from the loaded page itself.
        /// </summary>
        public int TotalDataCount
        {
            get { return this._totalDataCount; }
            set
            {
                this._totalDataCount = value;
                this.RaisePropertyChanged(() => this.TotalDataCount);
            }
        }

        /// <summary>
        /// 打开签到弹出框命令
        /// </summary>
        public ICommand OpenUploadPopupCommand { get; set; }


        /// <summary>
        /// Stays empty when no course id is stored. The filter is still built, with an empty
        /// courseId.
        /// </summary>
        private readonly string _courseId = string.Empty;

        public ClassRecordViewModel()
        {
            if (Application.Current.Properties[ConfigurationHelper.CourseDetailId] != null)
            {
                this._courseId = Application.Current.Properties[ConfigurationHelper.CourseDetailId].ToString();
            }
            // These filter pairs are handed unchanged to the paging view-model.
            KeyValuePair<string, string>[] paramValue = { new KeyValuePair<string, string>("courseId", this._courseId),
                    new KeyValuePair<string, string>("asc", "false"), new KeyValuePair<string, string>("status", "2")};
            this.InitPage(paramValue);
        }

        /// <summary>
        /// 获取数据，初始化分页
        /// </summary>
        /// <param name="currentPageSize"></param>
        /// <returns></returns>
        public async Task InitData(int currentPageSize)
        {
            await this.PagingViewModel.Init(currentPageSize);
            this.ClassRecordPanelViewModels = new List<ClassRecordPanelViewModel>();
            // This is the running number of the first row on the current page. For example, page 3
            // with page size 10 starts at (3 - 1) * 10 + 1 = 21.
            int index = (this.PagingViewModel.PagingInfo.PageIndex - 1) * this.PagingViewModel.PagingInfo.PageSize + 1;
            if (this._classRecord != null && this._classRecord.Count > 0)
            {
                foreach (ClassRecordModel classRecord in this._classRecord)
                {
                    // Numbering pads single digits with a leading zero, so 7 becomes "07" and 12
                    // stays "12".
                    ClassRecordPanelViewModel classRecordPanelViewModel = new ClassRecordPanelViewModel()
                    {
                        Content = classRecord.Content,
                        RecordTime = classRecord.RecordTime,
                        Numbering = index > 9 ? index.ToString() : string.Format("0{0}", index),
                        CourseId = classRecord.CourseId,
                        TakeClassLogId = classRecord.TakeClassLogId,
                        CourseIndex = classRecord.CourseIndex
                    };
                    // Odd row numbers get white and even ones get the lighter gray. Because
                    // numbering continues across pages, page 2 of size 10 starts at 11, which is
                    // white, and the stripes stay aligned with the row numbers.
                    if (index % 2 != 0)
                    {
                        classRecordPanelViewModel.BackGroundCorlor = "#ffffff";
                    }
                    else
                    {
                        classRecordPanelViewModel.BackGroundCorlor = "#fbfbfb";
                    }
                    this.ClassRecordPanelViewModels.Add(classRecordPanelViewModel);
                    index++;
                }
            }
        }

        /// <summary>
        /// 初始化分页相关
        /// </summary>
        private void InitPage(params KeyValuePair<string, string>[] paramList)
        {
            // The refresh token and callback go to the paging view-model. The callback ignores
            // unsuccessful results.
            this.PagingViewModel = new PagingViewModel<ClassRecordModel>(new ClassRecordPaging(),
                                                            ConfigurationHelper.RefreshListToken, (model) =>
                                                            {
                                                                if (model.Success)
                                                                {
                                                                    this._classRecord = model.Result;
                                                                    // The total comes from PagingInfo, so it must
                                                                    // already be updated when the callback runs.
                                                                    this.TotalDataCount = this.PagingViewModel.PagingInfo.TotalDataCount;
                                                                }
                                                            }, paramList);
        }
    }
}
