/*
 * Adds a fragment-typed layer over the non-generic presenter base and lets subclasses act on that
 * fragment through UiContext. The typed Fragment property reads and writes the base property, so
 * both views share one stored value.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Presentation
{
    public abstract class FragmentPresenter<T> : FragmentPresenter, IFragmentPresenter<T> where T : IFragment
    {
        #region Subclassing

        protected FragmentPresenter(IViewPresenter parent) : base(parent)
        {
        }

        /// <summary>
        /// The callback is handed to UiContext.Execute and runs only if Fragment is non-null when
        /// that delegate runs, not when OnFragment was called.
        /// </summary>
        protected void OnFragment(Action<T> callback)
        {
            UiContext.Execute(() =>
            {
                if (Fragment != null)
                {
                    callback(Fragment);
                }
            });
        }

        protected Task<TResult> OnFragmentForResult<TResult>(Func<T, Task<TResult>> callback)
        {
            return UiContext.ExecuteUiNonblockingAsync(async () =>
            {
                if (Fragment != null)
                {
                    return await callback(Fragment);
                }
                // With no fragment, the returned task completes with default(TResult), for example
                // null for a reference type or 0 for an int.
                return default;
            });
        }

        #endregion

        /// <summary>
        /// Hides the base property with a version typed as T; the getter casts what the base holds.
        /// </summary>
        public new T Fragment
        {
            get => (T)base.Fragment;
            set => base.Fragment = value;
        }
    }
}
