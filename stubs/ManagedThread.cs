// Stands in for Lotus.Threading (ManagedThread, ThreadTask): a background worker thread that runs the
// tasks queued on it one at a time, in order.
using System.Collections.Concurrent;
using System.Threading;

namespace Lotus.Threading
{
    public delegate void ThreadTask();

    public class ManagedThread
    {
        public ConcurrentQueue<ThreadTask> tasks = new ConcurrentQueue<ThreadTask>();
        readonly AutoResetEvent taskAdded = new AutoResetEvent(false);
        volatile bool killed;

        /// <param name="processor">The Xbox 360 hardware thread to run on; there is no affinity here.</param>
        public ManagedThread(int processor)
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void AddTask(ThreadTask task)
        {
            tasks.Enqueue(task);
            taskAdded.Set();
        }

        /// <summary>Ends the thread once its current task is done; queued tasks don't run.</summary>
        public void Kill()
        {
            killed = true;
            taskAdded.Set();
        }

        void Run()
        {
            while (!killed)
            {
                ThreadTask task;
                if (tasks.TryDequeue(out task))
                    task();
                else
                    taskAdded.WaitOne();
            }
        }
    }
}
