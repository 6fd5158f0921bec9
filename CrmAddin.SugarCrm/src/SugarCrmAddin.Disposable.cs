/*
 * Releases the add-in's API client and OAuth client at most once, using disposedValue to guard
 * repeat calls; both fields are set to null afterwards, so any later use of them sees null rather
 * than a disposed object.
 */
using System;

namespace CrmAddin.SugarCrm
{
	public sealed partial class SugarCrmAddin

    {
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _apiClient?.Dispose();
                    _apiClient = null;
                    _oAuth?.Dispose();
                    _oAuth = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
