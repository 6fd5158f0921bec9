namespace IXRIRIX.Presentation.Misc
{
    public class SimpleHookStateThumbnailImageProfileProvider : IHookStateThumbnailImageProfileProvider
    {
        public SimpleHookStateThumbnailImageProfileProvider(HookStateThumbnailImageProfile p)
        {
            this.ThumbnailWithHookStateProfile = p;
        }

        public HookStateThumbnailImageProfile ThumbnailWithHookStateProfile { get; }
    }
}
