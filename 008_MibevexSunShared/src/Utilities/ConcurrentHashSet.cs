/*
 * Wraps a HashSet behind a ReaderWriterLockSlim so that every member, reads included, runs inside
 * the exclusive write lock, one thread at a time. All operations funnel through ThreadSafeExecute.
 * Enumeration returns a snapshot copy taken under the lock, so callers iterate without holding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Mibevex.Sun.Shared.Utilities
{
    public class ConcurrentHashSet<T> : IDisposable, ICollection<T>, IEnumerable<T>, IEnumerable, IReadOnlyCollection<T>
    {
        /// <summary>
        /// Recursive acquisition is permitted, so a thread already holding the lock can enter it
        /// again without an exception.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly HashSet<T> _hashSet = new HashSet<T>();

        public bool IsReadOnly => false;

        public bool Add(T item)
        {
            bool success = false;
            ThreadSafeExecute(() => { success = _hashSet.Add(item); });
            return success;
        }

        public void Clear()
        {
            ThreadSafeExecute(() => { _hashSet.Clear(); });
        }

        public bool Contains(T item)
        {
            return ThreadSafeExecute(() => _hashSet.Contains(item));
        }

        public bool Remove(T item)
        {
            return ThreadSafeExecute(() => _hashSet.Remove(item));
        }

        public T GetFirst()
        {
            // Throws InvalidOperationException when the set is empty, since First has nothing to
            // return; TryTake is the non-throwing alternative.
            return ThreadSafeExecute(() => _hashSet.Take(1).First());
        }

        /// <summary>
        /// Reads and removes one element in a single locked step, so two threads can never take the
        /// same item. Which element comes out is not defined by HashSet order. Returns false with
        /// default(T) when the set is empty.
        /// </summary>
        public bool TryTake(out T item)
        {
            var foundItem = default(T);
            bool success = ThreadSafeExecute(() =>
            {
                if (_hashSet.Count == 0)
                {
                    foundItem = default(T);
                    return false;
                }

                foundItem = _hashSet.First();
                _hashSet.Remove(foundItem);
                return true;
            });

            item = foundItem;
            return success;
        }

        public int Count => ThreadSafeExecute(() => _hashSet.Count);

        public override string ToString()
        {
            return ThreadSafeExecute(() => "[" + string.Join(", ", _hashSet) + "]");
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            ThreadSafeExecute(() =>
            {
                // Checks there is room for the whole set before copying, throwing
                // ArgumentOutOfRangeException if not.
                if(_hashSet.Count + arrayIndex > array.Length)
                    throw new ArgumentOutOfRangeException();

                _hashSet.CopyTo(array, arrayIndex);
            });
        }

        /// <summary>
        /// The snapshot is a list copy, so later Adds or Removes neither show up in nor break an
        /// enumeration in progress.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return ThreadSafeExecute(() => {
                IList<T> elements = new List<T>(_hashSet.Count);
                foreach (var item in _hashSet)
                {
                    elements.Add(item);
                }

                return elements.GetEnumerator();
            });
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ThreadSafeExecute(() => {
                List<T> elements = new List<T>(_hashSet.Count);
                foreach (var item in _hashSet)
                {
                    elements.Add(item);
                }

                return elements.GetEnumerator();
            });
        }

        private U ThreadSafeExecute<U>(Func<U> action)
        {
            var result = default(U);
            ThreadSafeExecute(() => { result = action.Invoke(); });
            return result;
        }

        private void ThreadSafeExecute(Action action)
        {
            try
            {
                _lock.EnterWriteLock();
                action.Invoke();
            }
            finally
            {
                // Guards the exit so that, if EnterWriteLock itself threw, finally does not try to
                // release a lock this thread never got.
                if (_lock.IsWriteLockHeld)
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        public void Dispose()
        {
            _lock?.Dispose();
        }
    }
}
