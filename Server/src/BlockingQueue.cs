using System;
using System.Collections;
using System.Threading;

namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// This class is a queue that adds the capability to have a blocking dequeue, but basically it is a threadsafe queue
    /// </summary>
    public class BlockingQueue : Queue
    {
        private bool m_open;

        /// <summary>
        /// for Queue
        /// </summary>
        /// <param name="col"></param>
        public BlockingQueue(System.Collections.ICollection col) :
            base(col)
        {
            m_open = true;
        }

        /// <summary>
        /// for Queue
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="growFactor"></param>
        public BlockingQueue(int capacity, float growFactor) :
            base(capacity, growFactor)
        {
            m_open = true;
        }

        /// <summary>
        /// for Queue
        /// </summary>
        /// <param name="capacity"></param>
        public BlockingQueue(int capacity) :
            base(capacity)
        {
            m_open = true;
        }

        /// <summary>
        /// for Queue
        /// </summary>
        public BlockingQueue() :
            base()
        {
            m_open = true;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~BlockingQueue()
        {
            Close();
        }

        /// <summary>
        /// clears the queue
        /// </summary>
        public override void Clear()
        {
            lock (SyncRoot)
            {
                base.Clear();
            }
        }

        /// <summary>
        /// closes and clears the queue
        /// </summary>
        public void Close()
        {
            lock (SyncRoot)
            {
                m_open = false;
                base.Clear();
                // PulseAll wakes every blocked Dequeue, so each one leaves its loop and throws. A
                // single Pulse would leave the others waiting.
                System.Threading.Monitor.PulseAll(SyncRoot);
            }
        }

        /// <summary>
        /// blocking dequeue that blocks forever
        /// </summary>
        /// <returns></returns>
        public override object Dequeue()
        {
            // -1 is the infinite timeout for Monitor.Wait, so this call only returns once an item
            // arrives or the queue is closed.
            return Dequeue(Timeout.Infinite);
        }

        /// <summary>
        /// dequeue that blocks for a timeout.  returns null if timeouts
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public object Dequeue(TimeSpan timeout)
        {
            long milliseconds = (long)timeout.TotalMilliseconds;
            // Monitor.Wait accepts only -1 (infinite) or a non-negative value, so any other
            // negative becomes 0, an immediate check. Large spans are capped: 30 days is
            // 2,592,000,000 ms and becomes 2,147,483,647 ms.
            if (milliseconds < Timeout.Infinite)
                milliseconds = 0;
            if (milliseconds > int.MaxValue)
                milliseconds = int.MaxValue;
            return Dequeue((int)milliseconds);
        }

        /// <summary>
        /// dequeue that blocks for <see cref="Monitor"/> timeout in milliseconds.  returns null if timeouts
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public object Dequeue(int timeout)
        {
            lock (SyncRoot)
            {
                // This is a loop and not a single wait because every wake-up has to re-check.
                // Close wakes all waiters, and another consumer may take the item first. The
                // timeout restarts on each wait, so the total wait can exceed it.
                while (m_open && Count == 0)
                {
                    //Wait lets you pass in a timeout
                    if (!System.Threading.Monitor.Wait(SyncRoot, timeout))
                    {
                        //We got a timeout
                        return null;
                    }
                }

                //Check if we are open
                if (m_open)
                    return base.Dequeue();
                else
                    throw new System.InvalidOperationException("Queue Closed");
            }
        }


        /// <summary>
        /// enqueues the object
        /// </summary>
        /// <param name="obj"></param>
        public override void Enqueue(object obj)
        {
            lock (SyncRoot)
            {
                base.Enqueue(obj);
                // One Pulse per item wakes at most one waiting consumer.
                Monitor.Pulse(SyncRoot);
            }
        }

        /// <summary>
        /// opens the queue
        /// </summary>
        public void Open()
        {
            lock (SyncRoot)
            {
                // Enqueue does not check the open flag, so items added while closed stay and
                // become readable after this. While closed, Dequeue throws even if items are
                // present.
                m_open = true;
            }
        }

        /// <summary>
        /// Is the queue closed?
        /// </summary>
        public bool Closed
        {
            get
            {
                return !m_open;
            }
        }
	}
}
