/*
 * Commands go out through their interface's outgoing queue, and each interface has its own
 * background thread reading replies. A "done" message is parked in that interface's reply queue,
 * and every other message is raised as an event. Execute takes one lock shared across all
 * interfaces, so only one command is outstanding at a time. Execute waits on the reply queue's
 * monitor, and the receive thread pulses that monitor. Dispose sets the stop event and joins every
 * receive thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace FirmwareInterface
{
    /// <summary>
    /// A command for a board, sent over the given message interface.
    /// </summary>
    public class CommandMessage : Message
    {
        public CommandMessage()
            : base(null)
        {
        }

        public AsyncMessageInterface MessageInterface { get; set; }
    }

    /// <summary>
    /// The board's reply to a command: the parameters of its done message.
    /// </summary>
    public class CommandMessageResult : Message
    {
        public CommandMessageResult(Message reply)
            : base(reply.Name)
        {
            // Only the parameter references are copied into this result's own list. The reply's
            // Name becomes this result's name.
            Parameters.AddRange(reply.Parameters);
        }
    }

    /// <summary>
    /// Sends one command at a time and waits for its done message. Every other message from the
    /// interfaces is raised through MessageReceived. A command with no reply within the timeout
    /// raises CommunicationError and throws.
    /// </summary>
    public class SyncCommandMessageHandler : IDisposable
    {
        /// <summary>
        /// This is in milliseconds and is passed to Monitor.Wait as the longest wait for a done
        /// message.
        /// </summary>
        const int ReplyTimeout = 2000;

        readonly List<AsyncMessageInterface> interfaces;
        readonly Dictionary<AsyncMessageInterface, Queue<Message>> replies = new Dictionary<AsyncMessageInterface, Queue<Message>>();
        readonly object executeLock = new object();
        readonly ManualResetEvent stop = new ManualResetEvent(false);
        readonly List<Thread> threads = new List<Thread>();

        public event EventHandler CommunicationError;
        public event MessageReceivedEventHandler MessageReceived;

        public SyncCommandMessageHandler(List<AsyncMessageInterface> interfaces)
        {
            this.interfaces = interfaces;
            foreach (AsyncMessageInterface mi in interfaces)
            {
                replies[mi] = new Queue<Message>();
                // The per-iteration copy keeps each thread's lambda bound to its own interface,
                // whatever the compiler's foreach capture rules are.
                AsyncMessageInterface messageInterface = mi;
                Thread thread = new Thread(() => ReceiveLoop(messageInterface)) { IsBackground = true };
                threads.Add(thread);
                thread.Start();
            }
        }

        void ReceiveLoop(AsyncMessageInterface messageInterface)
        {
            WaitHandle[] handles = new WaitHandle[] { stop, messageInterface.ReceiveEvent };
            // WaitAny returns 0 when stop is set, which ends the thread. Otherwise ReceiveEvent
            // fired, and the inner loop drains every message now waiting.
            while (WaitHandle.WaitAny(handles) != 0)
            {
                Message message;
                while ((message = messageInterface.TryReceiveDequeue()) != null)
                {
                    if (message.Name == Message.DoneName)
                    {
                        Queue<Message> queue = replies[messageInterface];
                        lock (queue)
                        {
                            queue.Enqueue(message);
                            Monitor.PulseAll(queue);
                        }
                    }
                    else if (MessageReceived != null)
                    {
                        // Handlers run on this receive thread. A slow handler therefore delays the
                        // done messages of this interface.
                        MessageReceived(this, new MessageEventArgs(message));
                    }
                }
            }
        }

        public CommandMessageResult Execute(CommandMessage command)
        {
            lock (executeLock)
            {
                Queue<Message> queue = replies[command.MessageInterface];
                lock (queue)
                {
                    // Clearing drops a late done message left over from an earlier timed-out
                    // command. Without it, that message would be taken as this command's reply.
                    queue.Clear();
                    // The command is queued while the reply lock is held. The receive thread
                    // cannot enqueue until Wait releases the lock, so a fast reply is still seen.
                    command.MessageInterface.Queue(command);
                    // There is a single wait: either the first pulse or 2000 ms. Extra done
                    // messages stay queued until the next Execute clears them.
                    if (queue.Count == 0)
                        Monitor.Wait(queue, ReplyTimeout);
                    if (queue.Count == 0)
                    {
                        // Subscribers are told before the TimeoutException reaches the caller.
                        if (CommunicationError != null)
                            CommunicationError(this, EventArgs.Empty);
                        throw new TimeoutException(string.Format("No reply to command '{0}'", command.Name));
                    }
                    return new CommandMessageResult(queue.Dequeue());
                }
            }
        }

        public void Dispose()
        {
            stop.Set();
            foreach (Thread thread in threads)
                thread.Join();
        }
    }
}
