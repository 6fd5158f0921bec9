/*
 * Converts modality begin/end operations (transfer, disconnect, hold, retrieve) into tasks.
 * Disconnect starts its operation eagerly and hands the IAsyncResult to FromAsync, while hold and
 * retrieve let FromAsync call the begin method with its own callback. Transfer instead completes a
 * TaskCompletionSource from inside its callback, packing EndTransfer's out values into a
 * TransferResult.
 */
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Device.Lync.Extensions
{
    public static class ModalityExtensions
    {
        /// <summary>
        /// Carries the target state and context properties that EndTransfer reports through out
        /// parameters.
        /// </summary>
        public class TransferResult
        {
            public TransferResult(ModalityState targetState, IList<string> contextProperties)
            {
                TargetState = targetState;
                ContextProperties = contextProperties;
            }

            ModalityState TargetState { get; }
            public IList<string> ContextProperties { get; }
        }

        /// <summary>
        /// Wraps the callback by hand because EndTransfer has out parameters. If EndTransfer throws
        /// inside the callback, the task is faulted with that exception.
        /// </summary>
        public static Task<TransferResult> Transfer(this Modality modality, Contact contact, TransferOptions opts = TransferOptions.None)
        {
            var tcs = new TaskCompletionSource<TransferResult>();
            // The lambda is the completion callback, so the task stays pending until the operation
            // calls it back.
            modality.BeginTransfer(contact, opts, ar =>
            {
                try
                {
                    modality.EndTransfer(out var targetState, out var contextProperties, ar);
                    tcs.SetResult(new TransferResult(targetState, contextProperties));
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }, null);
            return tcs.Task;
        }

        public static Task Disconnect(this Modality modality, ModalityDisconnectReason reason)
        {
            return Task.Factory.FromAsync(modality.BeginDisconnect(reason, null, null), modality.EndDisconnect);
        }

        public static Task Hold(this Modality modality)
        {
            // The null is the async state object; FromAsync supplies the callback.
            return Task.Factory.FromAsync(modality.BeginHold, modality.EndHold, null);
        }

        public static Task Retreive(this Modality modality)
        {
            return Task.Factory.FromAsync(modality.BeginRetrieve, modality.EndRetrieve, null);
        }
    }
}
