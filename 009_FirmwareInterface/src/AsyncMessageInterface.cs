/*
 * Base class for a message channel: outgoing messages go into one concurrent queue through Queue
 * and come out through TryDequeue, and incoming messages enter another through the protected
 * Receive and leave through TryReceiveDequeue. Each enqueue sets its own AutoResetEvent. The
 * transport members are virtual and, at this level, do nothing or return false.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace FirmwareInterface
{
    /// <summary>
    /// Handles the queue of commands to send and of data to receive.
    /// Encapsulates events used to process Transmitting and Receiving asynchronously.
    /// </summary>
    public class AsyncMessageInterface
    {
        /// <summary>
        /// Set after each Receive. An AutoResetEvent releases one waiter and then resets, so
        /// several messages received before a wait give one signal, and a consumer should call
        /// TryReceiveDequeue until it returns null.
        /// </summary>
        protected AutoResetEvent rxEvent = new AutoResetEvent(false);
        public AutoResetEvent ReceiveEvent
        {
            get
            {
                return rxEvent;
            }
        }

        /// <summary>
        /// Set by Queue; only subclasses can wait on it, to wake a sender that then drains
        /// TryDequeue.
        /// </summary>
        protected AutoResetEvent txEvent = new AutoResetEvent(false);

        public event DataTrafficEventHandler TrafficIn;
        public event DataTrafficEventHandler TrafficOut;

        public virtual bool IsOpen { get { return false; } }

        public virtual void Send(Message message)
        {
        }

        private ConcurrentQueue<Message> rxQueue = new ConcurrentQueue<Message>();
        private ConcurrentQueue<Message> txQueue = new ConcurrentQueue<Message>();

        public void Queue(Message message)
        {
            txQueue.Enqueue(message);
            txEvent.Set();
        }

        /// <summary>
        /// Returns the oldest outgoing message, or null when the queue is empty.
        /// </summary>
        public Message TryDequeue()
        {
            Message message = null;
            return (txQueue.TryDequeue(out message) ? message : null);
        }

        public Message TryReceiveDequeue()
        {
            Message message = null;
            return (rxQueue.TryDequeue(out message) ? message : null);
        }

        protected void Receive(Message message)
        {
            rxQueue.Enqueue(message);
            rxEvent.Set();
        }

        public virtual void Reset(int mode) { }

        public virtual void Open() { }
        public virtual void Close() { }

        /// <summary>
        /// Replaces both queues with new empty ones instead of draining them; an event that is
        /// already set stays set until the next wait.
        /// </summary>
        public virtual void ClearQueues()
        {
            rxQueue = new ConcurrentQueue<Message>();
            txQueue = new ConcurrentQueue<Message>();
        }

        public virtual void Suspend() { }
        public virtual void Resume() { }

        /// <summary>
        /// Raises TrafficIn only when it has subscribers, so a call with none does nothing.
        /// </summary>
        public void OnTrafficIn(string data)
        {
            if (TrafficIn != null)
                TrafficIn(this, new DataTrafficEventArgs(data));
        }

        public void OnTrafficOut(string data)
        {
            if (TrafficOut != null)
                TrafficOut(this, new DataTrafficEventArgs(data));
        }
    }

    public class DataTrafficEventArgs : EventArgs
    {
        public string Data { get; private set; }

        public DataTrafficEventArgs(string data)
        {
            this.Data = data;
        }
    }
}
