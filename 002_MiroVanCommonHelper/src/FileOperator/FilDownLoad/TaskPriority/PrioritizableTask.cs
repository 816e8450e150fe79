/*
 * Pairs a Task with an integer priority; PrioritizableTaskCollection hands out the highest
 * priority first.
 */
using System.Threading.Tasks;

namespace MiroVan.CommonHelper.FileOperator.FilDownLoad.TaskPriority
{
    public class PrioritizableTask
    {
        public int Priority { get; set; }

        public Task Task { get; set; }

        public  PrioritizableTask( Task task,  int priority)
        {
            this.Task = task;
            this.Priority = priority;
        }
    }
}
