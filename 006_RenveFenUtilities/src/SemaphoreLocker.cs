using System;
using System.Threading;
using System.Threading.Tasks;

namespace RenveFen.Utilities
{
    /// <summary>
    /// Class for locking semaphores.
    /// </summary>
    public class SemaphoreLocker
    {
        /// <summary>
        /// The semaphore.
        /// </summary>
        private readonly SemaphoreSlim _semaphore;

        /// <summary>
        /// Initializes a new instance of the <see cref="SemaphoreLocker"/> class.
        /// </summary>
        public SemaphoreLocker()
        {
            // Initial and maximum count of one, so at most one caller runs work at a time and an
            // extra Release throws SemaphoreFullException instead of admitting a second caller.
            this._semaphore = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Lock.
        /// </summary>
        /// <param name="work">Work to do.</param>
        public void Lock(System.Action work)
        {
            // Acquired before the try so that an exception here never reaches the finally and
            // releases a slot this call never took.
            this._semaphore.Wait();

            try
            {
                work();
            }
            finally
            {
                this._semaphore.Release();
            }
        }

        /// <summary>
        /// Generic lock.
        /// </summary>
        /// <typeparam name="T">Generic class.</typeparam>
        /// <param name="work">Work to do.</param>
        /// <returns>Generic class.</returns>
        public T Lock<T>(Func<T> work)
        {
            this._semaphore.Wait();

            // Assigned inside the try and returned after the finally, so the lock is already
            // released when the caller gets the value.
            T ret;
            try
            {
                ret = work();
            }
            finally
            {
                this._semaphore.Release();
            }

            return ret;
        }

        /// <summary>
        /// Lock async.
        /// </summary>
        /// <param name="worker">Worker.</param>
        /// <returns>Task as void.</returns>
        public async Task LockAsync(Func<Task> worker)
        {
            // Tracks whether this call owns the slot; the finally releases only when it does, so
            // an exception thrown before acquisition leaves the count untouched.
            bool waitSucceeded = false;
            try
            {
                while (!waitSucceeded)
                {
                    try
                    {
                    }
                    finally
                    {
                        // Retries in one second waits until acquired; there is no overall timeout,
                        // so a holder that never releases makes this loop forever.
                        waitSucceeded = await this._semaphore.WaitAsync(TimeSpan.FromSeconds(1));
                    }
                }

                // The lock is held until the returned task completes, not just until the delegate
                // returns.
                await worker();
            }
            finally
            {
                if (waitSucceeded)
                {
                    this._semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Lock async.
        /// </summary>
        /// <typeparam name="T">Generic class.</typeparam>
        /// <param name="worker">Worker.</param>
        /// <returns>Generic task.</returns>
        public async Task<T> LockAsync<T>(Func<Task<T>> worker)
        {
            bool waitSucceeded = false;
            try
            {
                while (!waitSucceeded)
                {
                    try
                    {
                    }
                    finally
                    {
                        waitSucceeded = await this._semaphore.WaitAsync(TimeSpan.FromSeconds(1));
                    }
                }

                return await worker();
            }
            finally
            {
                if (waitSucceeded)
                {
                    this._semaphore.Release();
                }
            }
        }
    }
}
