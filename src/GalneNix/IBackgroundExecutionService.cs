/*
 * Abstracts running a supplied action as a background task.
 */
using System;
namespace GalneNix
{
    public interface IBackgroundExecutionService
    {
        void DoBackgroundTask(Action toBeExecuted);
    }
}
