using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Domain.Enums;

namespace IXRIRIX.Domain
{
    // Work run on behalf of the logged-in user: the chain goes ahead only while the session is logged in,
    // then runs each added method in order; the first failure ends it.
    public class SessionMethodChain
    {
        private readonly UcSession _session;
        private readonly List<Func<object, CancellationToken, Task>> _methods = new List<Func<object, CancellationToken, Task>>();
        private bool _authorize;

        public SessionMethodChain(UcSession session)
        {
            _session = session;
        }

        public SessionMethodChain AuthorizeUserMethod()
        {
            _authorize = true;
            return this;
        }

        public SessionMethodChain AuthorizedUserMethod(Func<object, CancellationToken, Task> method)
        {
            _authorize = true;
            _methods.Add(method);
            return this;
        }

        public SessionMethodChain Build() => this;

        // True when the chain went ahead and succeeded.
        public async Task<bool> InvokeAsync() => (await InvokeAsync(null, CancellationToken.None)).Succeeded;

        public async Task<SessionMethodResult> InvokeAsync(object argument, CancellationToken token)
        {
            if (_authorize && !_session.IsLoggedIn)
                return new SessionMethodResult(ErrorCode.NotLoggedIn, "The user is not logged in.");
            try
            {
                foreach (var method in _methods)
                {
                    token.ThrowIfCancellationRequested();
                    await method(argument, token);
                }
                return new SessionMethodResult();
            }
            catch (OperationCanceledException ex)
            {
                return new SessionMethodResult(ErrorCode.OperationCanceled, ex.Message);
            }
            catch (Exception ex)
            {
                return new SessionMethodResult(ErrorCode.Failed, ex.Message);
            }
        }
    }
}
