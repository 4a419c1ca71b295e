using System;
using System.Collections.Generic;

namespace CommonScripts.Common
{
    /// <summary>
    /// Message hub behind MethodCache. Invokers are kept per message key, the string that
    /// DelegateRegAttribute.GetRegEnumString builds from the message enum.
    /// </summary>
    public static class NotifyCenter
    {
        private static readonly Dictionary<string, List<FastMethodInvoker>> _events = new Dictionary<string, List<FastMethodInvoker>>();

        public static void RegNotifyEvent(string key, FastMethodInvoker invoker)
        {
            List<FastMethodInvoker> invokers;
            if (!_events.TryGetValue(key, out invokers))
            {
                invokers = new List<FastMethodInvoker>();
                _events.Add(key, invokers);
            }
            if (!invokers.Contains(invoker))
            {
                invokers.Add(invoker);
            }
        }

        public static void UnRegNotifyEvent(string key, FastMethodInvoker invoker)
        {
            List<FastMethodInvoker> invokers;
            if (_events.TryGetValue(key, out invokers))
            {
                invokers.Remove(invoker);
            }
        }

        /// <summary>
        /// Calls every invoker registered under msg whose attribute carries the mark; a null mark
        /// reaches all of them. An invoker whose Invoke returns false is dropped.
        /// </summary>
        public static void SendNotifyEvent(Enum msg, Enum mark, params object[] args)
        {
            List<FastMethodInvoker> invokers;
            if (!_events.TryGetValue(DelegateRegAttribute.GetRegEnumString(msg), out invokers))
            {
                return;
            }
            string markString = mark == null ? null : DelegateRegAttribute.GetRegEnumString(mark);
            foreach (var invoker in invokers.ToArray())
            {
                if (markString != null && (invoker.attribute == null || invoker.attribute.multiTargetMark != markString))
                {
                    continue;
                }
                if (!invoker.Invoke(args))
                {
                    invokers.Remove(invoker);
                }
            }
        }
    }
}
