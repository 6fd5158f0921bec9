/*
 * Base for configuration fragments: it keeps the fragment type given by the subclass and a loaded
 * flag, and requires each subclass to supply its content sections.
 */
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
	public abstract class BaseCfgFragment : BaseNewFragment
	{
		/// <summary>
		/// Set only by SetLoaded and never reset to false here.
		/// </summary>
		public bool IsLoaded { get; private set; }

		public ConfigFragmentType FragmentType { get; }

		public BaseCfgFragment(BaseView parent, ConfigFragmentType fragmentType)
            : base(parent)
        {
            FragmentType = fragmentType;
        }

        /// <summary>
        /// Overrides attach their controls to the window and must call the base so that IsLoaded
        /// turns true.
        /// </summary>
        public virtual void SetLoaded()
        {
            IsLoaded = true;
        }

		
		public abstract Content[] CreateContent();
	}
}
