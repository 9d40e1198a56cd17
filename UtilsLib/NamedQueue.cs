/*
 * Keeps named byte FIFOs in a process-wide static dictionary, so every NamedQueue built with the
 * same name reads and writes one shared Queue<byte>. Write copies bytes from an array into that
 * queue, and Read dequeues them into a new array or onto the end of an existing one. Both run
 * under one static lock that covers all names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UtilsLib
{
    public class NamedQueue
    {
        private string Queuename {get; set;}

        private Queue<byte> Selectedqueue { get; set;}
        /// <summary>
        /// Keys are the trimmed, upper-cased names. An entry is added the first time a name is used
        /// and is never removed in this class.
        /// </summary>
        static Dictionary<string, Queue<byte>> queueList = new Dictionary<string, Queue<byte>>();
        public int Length
        {
            get
            {
                return Selectedqueue.Count;
            }
        }
        private static readonly object QueueLock = new object();

        public NamedQueue(string queueName)
        {
            // Normalising the name makes " print " and "PRINT" open the same queue.
            Queuename = queueName.Trim().ToUpper();
            lock (QueueLock)
            {
                if (!queueList.ContainsKey(Queuename))
                {
                    queueList.Add(Queuename, new Queue<byte>());
                }
                Selectedqueue = queueList[Queuename];
            }
        }

        /// <summary>
        /// Dequeues up to count bytes, or all of them when count is -1, and either replaces buffer
        /// or appends to what it already holds; the return value is the number dequeued. Example:
        /// the queue holds 5 bytes, count is 3, buffer is [9] and isAppend is true, so buffer
        /// becomes [9,b1,b2,b3], 3 is returned and 2 bytes stay queued. A null buffer returns 0 and
        /// leaves the queue untouched.
        /// </summary>
        public int Read(ref byte[] buffer, int count, bool isAppend = false)
        {
            lock (QueueLock)
            {
                try
                {
                    if (buffer == null)
                        return 0;
                    if (count == -1)
                        count = Selectedqueue.Count;
                    var returnList = new List<byte>();
                    while (Selectedqueue.Count > 0)
                    {
                        returnList.Add(Selectedqueue.Dequeue());
                        if (returnList.Count == count)
                        {
                            break;
                        }
                    }
                    if (isAppend)
                    {
                        buffer = buffer.Concat(returnList.ToArray()).ToArray();
                    }
                    else
                    {
                        buffer = returnList.ToArray();
                    }
                    return returnList.Count;
                }
                catch
                {
                    return 0;
                }
                finally
                {
                    queueList[Queuename] = Selectedqueue;
                }
            }
        }
        /// <summary>
        /// Enqueues count bytes starting at offset and returns how many went in. If the array ends
        /// first, the index exception is caught and the partial count is returned, and those bytes
        /// stay queued. A 4-byte array with offset 2 and count 5 enqueues 2 bytes and returns 2.
        /// </summary>
        public int Write(byte[] buffer, int offset, int count)
        {
            lock (QueueLock)
            {
                int totalBytesWritten = 0;
                try
                {
                    if (count <= 0 || offset < 0 || buffer == null)
                        return 0;

                    while (count > 0)
                    {
                        Selectedqueue.Enqueue(buffer[offset]);
                        totalBytesWritten++;
                        count--;
                        offset++;
                    }
                    return totalBytesWritten;
                }
                catch
                {
                    return totalBytesWritten;
                }
                finally
                {
                    queueList[Queuename] = Selectedqueue;
                }
            }
        }
    }
}
