/*
 * Computes a list difference that respects duplicates: the items of one list left over after
 * matching them against another, kept in their original order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace CommonScripts.Utility
{
    public static class ListUtility<T>
    {
        /// <summary>
        /// 找出more的元素，排除掉source和more共有的部分,例如a=more（1，2），b=source（1，3） ,a.GetOutOfList(b) = 2
        /// </summary>
        /// <param name="source"></param>
        /// <param name="more"></param>
        /// <returns></returns>
        public static List<T> GetOutOfList(List<T> source, List<T> more)
        {
            List<T> result = new List<T>();
            // Each item of more cancels at most one copy in this working copy of source, so more
            // (1,1,2) against source (1) yields (1,2).
            List<T> templist = new List<T>();
            templist.AddRange(source);
            for (int i = 0; i < more.Count; i++)
            {
                if (templist.Contains(more[i]))
                {
                    templist.Remove(more[i]);
                    continue;
                }
                result.Add(more[i]);
            }
            return result;
        }
    }
}
