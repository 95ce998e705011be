using System;
using System.Threading;

namespace Mibevex.SunWin.Logic.Service
{
    /// <summary>
    /// A named mutex shared by every process of the user's session, so that two instances never
    /// read and write the same file at once.
    /// </summary>
    public class GlobalMutex
    {
        private readonly string name;

        public GlobalMutex(string name)
        {
            this.name = name;
        }

        public void Execute(Action action)
        {
            using Mutex mutex = new Mutex(false, name);
            try
            {
                mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                // The previous owner ended without releasing it; the mutex is ours now.
            }

            try
            {
                action();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
