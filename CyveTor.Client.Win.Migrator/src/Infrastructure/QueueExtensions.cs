/*
 * Dequeues up to a given number of items from a plain or concurrent queue, stopping early when the
 * queue runs empty.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
    public static class QueueExtensions
    {
        /// <summary>
        /// This is a lazy iterator: nothing is dequeued until the result is enumerated. A zero or
        /// negative count yields nothing.
        /// </summary>
        public static IEnumerable<T> DequeueRange<T>(this Queue<T> queue, int count)
        {
            for (var i = 0; i < count; i++)
            {
                if (queue.Count == 0)
                {
                    break;
                }

                yield return queue.Dequeue();
            }
        }

        public static IEnumerable<T> DequeueRange<T>(this ConcurrentQueue<T> queue, int count)
        {
            for (var i = 0; i < count; i++)
            {
                // TryDequeue makes the emptiness check and the removal one step, so another thread
                // draining the queue just ends the loop.
                if (!queue.TryDequeue(out T value))
                {
                    break;
                }

                yield return value;
            }
        }
    }
}
