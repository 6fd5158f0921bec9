// Stand-in for EmbedIO.WebModuleBase: a module that handles the requests whose path lies under its base route.
using System;
using System.Threading.Tasks;

namespace EmbedIO
{
    public abstract class WebModuleBase
    {
        protected WebModuleBase(string baseRoute)
        {
            BaseRoute = baseRoute;
        }

        public string BaseRoute { get; }

        // A final handler marks every request it sees as handled, so no later module gets it.
        public abstract bool IsFinalHandler { get; }

        protected abstract Task OnRequestAsync(IHttpContext context);

        internal bool Matches(string path)
        {
            return path == BaseRoute || path.StartsWith(BaseRoute.TrimEnd('/') + "/", StringComparison.Ordinal);
        }

        internal async Task HandleRequestAsync(IHttpContext context)
        {
            await OnRequestAsync(context).ConfigureAwait(false);
            if (IsFinalHandler)
            {
                context.SetHandled();
            }
        }
    }
}
