using System;
using System.Collections.Generic;
using System.Messaging;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// A message of the device information channel: its body, a JSON text.
    /// </summary>
    internal class DicEventArgs : EventArgs
    {
        public DicEventArgs(string messageBody)
        {
            MessageBody = messageBody;
        }

        public string MessageBody { get; private set; }
    }

    /// <summary>
    /// Client of the device information channel (DIC), over which device controllers send their
    /// messages to a subscriber's queue: each text message arriving at the queue is handed to the
    /// subscriber's handler.
    /// </summary>
    internal static class DicClient
    {
        public const string AcquisitionServiceDicQueueName = @".\private$\BrimerelFisher.Foundation.AcquisitionService.Dic";

        private static readonly Dictionary<Guid, Tuple<string, MessageQueue>> Subscriptions = new Dictionary<Guid, Tuple<string, MessageQueue>>();

        public static Guid Subscribe(string queueName, EventHandler<DicEventArgs> handler)
        {
            if (!MessageQueue.Exists(queueName))
            {
                MessageQueue.Create(queueName);
            }
            var queue = new MessageQueue(queueName) { Formatter = new XmlMessageFormatter(new[] { typeof(string) }) };
            queue.ReceiveCompleted += (sender, e) =>
            {
                try
                {
                    handler(queue, new DicEventArgs((string)queue.EndReceive(e.AsyncResult).Body));
                }
                catch (Exception ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "DicClient.Subscribe", ex.Message);
                }
                queue.BeginReceive();
            };
            var connectionId = Guid.NewGuid();
            lock (Subscriptions)
            {
                Subscriptions.Add(connectionId, Tuple.Create(queueName, queue));
            }
            queue.BeginReceive();
            return connectionId;
        }

        /// <summary>
        /// Ends the subscription; its queue is deleted when asked.
        /// </summary>
        public static void Unsubscribe(Guid connectionId, bool shouldDeleteQueue)
        {
            Tuple<string, MessageQueue> subscription;
            lock (Subscriptions)
            {
                if (!Subscriptions.TryGetValue(connectionId, out subscription))
                {
                    return;
                }
                Subscriptions.Remove(connectionId);
            }
            subscription.Item2.Close();
            if (shouldDeleteQueue)
            {
                MessageQueue.Delete(subscription.Item1);
            }
        }
    }
}
