/*
 * Ties one channel and its channel set id to the XsiCtiClient passed in, and manages a user's
 * event subscriptions through that channel set. Each method builds its request with CtiRequests
 * from the client's Events root and ChannelSetId, and picks the primary or secondary application
 * id by usePrimaryAppId. It then hands the request, with the cancellation token, to the client to
 * run.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Device.Xsi.Client.Cti
{
  public class XsiCtiChannel
    {
        /// <summary>
        /// Internal, so channels can be created only inside this assembly, always with their parent
        /// client supplied.
        /// </summary>
        internal XsiCtiChannel(XsiCtiClient parent, string channelSetId, Channel channel)
        {
            XsiCtiClient = parent;
            Channel = channel;
            ChannelSetId = channelSetId;
        }

        public Channel Channel { get;  }
        public XsiCtiClient XsiCtiClient { get; }
        public string ChannelSetId { get; }

        /// <summary>
        /// Returns a task with no result, unlike the update and add methods, which yield a
        /// Subscription.
        /// </summary>
        public Task DeleteSubscription(string userId, EventPackage eventPackage, string subscriptionId, CancellationToken ct, bool usePrimaryAppId = true)
        {
            return XsiCtiClient.ExecuteAsync(CtiRequests.DeleteSubscriptionRequest(XsiCtiClient.Events, eventPackage, userId, subscriptionId, ChannelSetId,
                    usePrimaryAppId ? XsiCtiClient.PrimaryApplicationId : XsiCtiClient.SecondaryApplicationId),ct);
        }

        public Task<Subscription> UpdateSubscription(string userId, EventPackage eventPackage, string subscriptionId, CancellationToken ct, 
            int expires = 660, bool usePrimaryAppId = true)
        {
            return  XsiCtiClient.ExecuteForResultAsync<Subscription>(CtiRequests.UpdateSubscriptionRequest(XsiCtiClient.Events, eventPackage, userId, subscriptionId,
                ChannelSetId,
                usePrimaryAppId ? XsiCtiClient.PrimaryApplicationId : XsiCtiClient.SecondaryApplicationId, expires), ct);
        }

        public Task<Subscription> AddSubscription(string userId, EventPackage eventPackage, CancellationToken ct, int expires = 660, 
            bool usePrimaryAppId = true)
        {
            return XsiCtiClient.ExecuteForResultAsync<Subscription>(CtiRequests.AddUserSubscriptionRequest(XsiCtiClient.Events, userId, eventPackage, ChannelSetId,
                usePrimaryAppId ? XsiCtiClient.PrimaryApplicationId : XsiCtiClient.SecondaryApplicationId, expires), ct);
        }
    }
}
