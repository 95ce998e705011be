/*
 * Starts work on the thread pool without returning the task, so callers cannot observe its
 * completion or exceptions.
 */
using System;
using System.Threading.Tasks;

namespace Mibevex.SunWin.Logic.Service;

public static class TaskUtil
{
    public static void RunInBackground(Action action)
    {
        Task.Run(action);
    }

    public static void RunInBackground(Func<Task> function)
    {
        Task.Run(function);
    }
}
