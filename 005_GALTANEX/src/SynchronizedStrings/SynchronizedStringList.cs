/*
 * Keeps a list of strings behind a private lock object, so that adding without duplicates,
 * removing, counting and copying each run as one step against the others. Every method locks the
 * same object, which the constructor creates.
 */
using System.Collections.Generic;
using System.Linq;

namespace SynchronizedStrings
{
    /// <summary>
    /// 并发集合类型
    /// </summary>
    internal class SynchronizedStringList : List<string>
    {
        /// <summary>
        /// 引用类型用于线程同步
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// 删除指定元素
        /// </summary>
        /// <param name="c">要删除元素</param>
        public void ThreadSafeRemove(string c)
        {
            lock (syncRoot)
            {
                // Contains and Remove share one lock, so no other locked call can change the list
                // between the check and the removal.
                if (Contains(c))
                {
                    Remove(c);
                }
            }
        }

        /// <summary>
        /// 增加指定元素
        /// </summary>
        /// <param name="c">要增加元素</param>
        public void AddIfAbsent(string c)
        {
            lock (syncRoot)
            {
                // Adding "a" twice leaves a single "a", because the second call finds it already
                // present.
                if (!Contains(c))
                {
                    Add(c);
                }
            }
        }

        /// <summary>
        /// 集合元素个数
        /// </summary>
        /// <returns>=元素个数</returns>
        public int CountSynchronized()
        {
            int c = 0;

            lock (syncRoot)
            {
                c = Enumerable.Count(this);
            }

            return c;
        }

        /// <summary>
        /// 集合转换列表
        /// </summary>
        /// <returns>=列表</returns>
        public List<string> SnapshotList()
        {
            List<string> c;

            lock (syncRoot)
            {
                // Copies into a new list, so callers can iterate the result after the lock is
                // released.
                c = this.ToList();
            }

            return c;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SynchronizedStringList()
        {
            syncRoot = new object();
        }
    }
}
