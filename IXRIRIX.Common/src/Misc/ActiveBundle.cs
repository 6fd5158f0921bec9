/*
 * Wraps Bundle with an owner and an Updated event. Each update goes through base.UpdateFrom, and
 * Updated fires only when the result reports HasUpdated. Callers that batch changes can pass
 * raiseUpdated false and later call RaiseUpdated with the returned result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Misc
{
    public class ActiveBundle : Bundle
    {
        public ActiveBundle(
            object owner)
            : this(
                  owner,
                  new Dictionary<string, object>())
        {
        }

        public ActiveBundle(
            object owner,
            IReadOnlyDictionary<string, object> items)
            : base(
                  items)
        {
            Owner = owner;
        }

        public ActiveBundle(
            object owner,
            Bundle other)
            : this(
                  owner,
                  other.Items)
        {
        }

        public object Owner { get; }

        /// <summary>
        /// The override always raises, so code that holds this object as a plain Bundle still
        /// notifies subscribers.
        /// </summary>
        public override UpdateResult UpdateFrom(
            IReadOnlyDictionary<string, object> src)
        {
            return UpdateFrom(src, true);
        }

        public UpdateResult UpdateFrom(
            IReadOnlyDictionary<string, object> src,
            bool raiseUpdated)
        {
            var result = base.UpdateFrom(src);

            if (raiseUpdated)
            {
                RaiseUpdated(result);
            }

            return result;
        }

        public void RaiseUpdated(UpdateResult ur)
        {
            if (ur.HasUpdated)
            {
                // The sender is this bundle, so handlers can reach Owner.
                Updated.Raise(this, new EventArgs.UpdatedEventArgs(ur));
            }
        }

        public event EventHandler<EventArgs.UpdatedEventArgs> Updated;
    }
}
