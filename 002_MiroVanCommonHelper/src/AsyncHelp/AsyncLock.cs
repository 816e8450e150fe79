/*
 * Wraps Nito.AsyncEx.AsyncLock so callers depend only on this type; awaiting LockAsync yields a
 * handle whose disposal releases the lock.
 */
using System;
using Nito.AsyncEx;

namespace MiroVan.CommonHelper.AsyncHelp
{
    /// <summary>
    /// 异步锁: using (await x.LockAsync()) { ... }
    /// </summary>
    public sealed class AsyncLock
    {
        private readonly Nito.AsyncEx.AsyncLock _lock = new Nito.AsyncEx.AsyncLock();

        public AwaitableDisposable<IDisposable> LockAsync()
        {
            return _lock.LockAsync();
        }
    }
}
