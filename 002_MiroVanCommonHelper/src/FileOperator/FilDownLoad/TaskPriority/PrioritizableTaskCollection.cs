/*
 * Priority queue of PrioritizableTask. Every member locks one private object, so concurrent calls
 * never touch the list together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MiroVan.CommonHelper.FileOperator.FilDownLoad.TaskPriority
{
    public class PrioritizableTaskCollection
    {
        private readonly List<PrioritizableTask> _list = new List<PrioritizableTask>();

        private readonly object _lock = new object();

        public void Add(PrioritizableTask task) 
        {
            lock (_lock)
            {
                _list.Add(task);
            }
        }

        /// <summary>
        /// Returns 0 on an empty list, which looks the same as a list whose highest priority is 0.
        /// </summary>
        public int GetCurrentMaxPriority()
        {
            lock (_lock)
            {
                if (_list != null && _list.Count > 0)
                    return _list.Max(s => s.Priority);
                return 0;
            }
        }

        public Task GetNextTask()
        {
            lock (_lock)
            {
                // OrderByDescending is stable, so among equal priorities the earliest added comes
                // first. The entry is removed before its Task is returned, and null means the list
                // is empty.
                var max =_list.OrderByDescending(s => s.Priority).FirstOrDefault();
                if (max != null)
                {
                    _list.Remove(max);
                    return max.Task;
                }
                return null;
            }
        }

        public void ClearAll() 
        {
            lock (_lock)
            {
                _list.Clear();
            }
        }
    }
}
