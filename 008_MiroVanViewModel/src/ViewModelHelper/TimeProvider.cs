/*
 * Estimates server time by caching a TimeModel fetched once from the base service and adding its
 * TimeDiff to the local clock. Passing forceRefresh fetches the model again.
 */
using System;
using System.Threading.Tasks;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Base;
using MiroVan.Model.Base;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class TimeProvider
    {
        private static TimeModel _timeModel;
        private static readonly IBaseService BaseService = IocManager.Current.ResolveOptional<IBaseService>("");

        public static async Task<DateTime> GetCurrentTimeAsync(bool forceRefresh = false)
        {
            if (_timeModel == null || forceRefresh)
            {
                var isSuccess = await GetServerCurrentTimeAsync();
                if (!isSuccess)
                {
                    // If the fetch fails, local time is returned unchanged, even when an older
                    // TimeModel is still cached.
                    return DateTime.Now;
                }
            }
            return DateTime.Now.Add(_timeModel.TimeDiff);
        }

        private static async Task<bool> GetServerCurrentTimeAsync()
        {
            var result = await BaseService.GetServerCurrentTime();

            if (result.Success)
            {
                // Only a successful result replaces the cache, so one failure doesn't clear a
                // difference fetched earlier.
                _timeModel = result.Result;
                return true;
            }

            return false;
        }
    }
}
