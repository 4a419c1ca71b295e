using System.Collections.Generic;

namespace CommonScripts.Structure
{
    /// <summary>
    /// Queue that other threads may fill while the main thread drains it.
    /// </summary>
    public class SafeQueue<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();

        public void Enqueue(T item)
        {
            lock (_queue)
            {
                _queue.Enqueue(item);
            }
        }

        public T Dequeue()
        {
            lock (_queue)
            {
                return _queue.Dequeue();
            }
        }

        public bool IsEmpty()
        {
            lock (_queue)
            {
                return _queue.Count == 0;
            }
        }
    }
}
