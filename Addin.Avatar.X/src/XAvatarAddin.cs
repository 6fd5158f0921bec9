/*
 * Registers the avatar add-in as "AvatarAddin", taking its behaviour from BaseAvatarAddin and
 * supplying the checkbox-based ConfigControl as its settings panel.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Avatar.X
{
    [AddinDescription("AvatarAddin", Description = "Gravatars and etc.")]
    public class XAvatarAddin : BaseAvatarAddin
    {
        public XAvatarAddin(IAddinHost addinHost)
            : base(addinHost)
        {
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl();
        }
    }
}
