/*
 * Keeps marking messages in a process-wide first-in-first-out queue. Send enqueues under a lock
 * and then signals ResetEvent; a consumer waits on that event and calls Recive until it returns
 * null. Every read and write of the queue goes through the same lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 待阅试卷消息
    /// </summary>
    public class MessageContent
    {
        public MessageContent(string key, string content)
        {
            Key = key;
            Content = content;
        }

        public string Key { get; private set; }
        public string Content { get; private set; }
    }

    /// <summary>
    /// 进程内阅卷消息队列
    /// </summary>
    public static class MessageQueue
    {
        private static readonly Queue<MessageContent> queue = new Queue<MessageContent>();
        /// <summary>
        /// An AutoResetEvent releases one waiter per Set, and repeated Sets before a wait count
        /// only once, so one wakeup may stand for several queued messages.
        /// </summary>
        public static readonly AutoResetEvent ResetEvent = new AutoResetEvent(false);

        public static int Count
        {
            get { lock (queue) return queue.Count; }
        }

        public static void Send(MessageContent m)
        {
            lock (queue) queue.Enqueue(m);
            ResetEvent.Set();
        }

        public static MessageContent Recive()
        {
            // An empty queue returns null instead of throwing.
            lock (queue) return queue.Count > 0 ? queue.Dequeue() : null;
        }
    }
}
