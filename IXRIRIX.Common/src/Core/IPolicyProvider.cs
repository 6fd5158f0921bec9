/*
 * Provider that asynchronously fetches policies for given credentials and a partner id, and
 * exposes a PoliciesChanged event.
 */
using System;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Core
{
	public interface IPolicyProvider : IProvider
	{
		Task<Policy[]> GetPolicies(LoginCredentials credentials, string partnerId);
		event EventHandler PoliciesChanged;
	}
}
