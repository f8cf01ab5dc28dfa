/*
 * Provides a mutual-exclusion lock for async code: LockAsync waits on a semaphore created with a
 * count of 1 and yields a Releaser whose Dispose releases it, so callers hold the lock in a using
 * block around awaited work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telravio.Core.Logging;

namespace GalneNix.ApplicationLayer.Utilities
{
    public class AsyncLock
    {
        private readonly AsyncSemaphore m_semaphore;
        private readonly Task<Releaser> m_releaser;

        public AsyncLock()
        {
            m_semaphore = new AsyncSemaphore(1);
            // One completed task is cached, so an uncontended acquisition returns it without
            // allocating.
            m_releaser = Task.FromResult(new Releaser(this));
        }

        public Task<Releaser> LockAsync()
        {                                                
            var wait = m_semaphore.WaitAsync();
            // When the wait has already completed, the cached task is returned; otherwise a
            // continuation builds the Releaser once the semaphore is granted.
            return wait.IsCompleted ?
                m_releaser :
                wait.ContinueWith(
                    (_, state) => new Releaser((AsyncLock)state),
                    this, CancellationToken.None,
                    TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);                                                
        }

        public struct Releaser : IDisposable
        {
            private readonly AsyncLock m_toRelease;

            internal Releaser(AsyncLock toRelease)
            {
                m_toRelease = toRelease;
            }

            public void Dispose()
            {
                // A default Releaser holds no lock, so disposing it does nothing.
                if (m_toRelease != null)
                {                    
                    m_toRelease.m_semaphore.Release();
                }
            }
        }
    }
}
