// Stands in for Lotus.Threading (ManagedThread, ThreadTask): a background worker thread that runs the
// tasks queued on it one at a time, in order.
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Lotus.Threading
{
    public delegate void ThreadTask();

    public class ManagedThread
    {
        public ConcurrentQueue<ThreadTask> tasks = new ConcurrentQueue<ThreadTask>();
        readonly AutoResetEvent taskAdded = new AutoResetEvent(false);
        volatile bool killed;
        readonly Thread thread;
        // A content load on a worker hands its graphics work to the game's thread, where MonoGame's run loop runs it
        // (Threading.Run, internal); a wait on the game's thread runs it too, or the load could never finish.
        static readonly MethodInfo RunHandedWork = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Static);

        /// <param name="processor">The Xbox 360 hardware thread to run on; there is no affinity here.</param>
        public ManagedThread(int processor)
        {
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void AddTask(ThreadTask task)
        {
            tasks.Enqueue(task);
            taskAdded.Set();
        }

        /// <summary>
        /// Ends the thread once its current task is done; queued tasks don't run. Called from the game's thread, it
        /// waits for that, running meanwhile the graphics work that the task hands to the game's thread.
        /// </summary>
        public void Kill()
        {
            killed = true;
            taskAdded.Set();
            if (Thread.CurrentThread != thread)
                while (!thread.Join(1))
                    RunHandedWork.Invoke(null, null);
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
