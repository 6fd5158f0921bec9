/*
 * Contract for CRM content that loads into a web window and yields one content section; Attach and
 * Detach are obsolete.
 */
using System;
using MyWebWindow;
using IXRIRIX.Common.X.ConfigContent;

namespace IXRIRIX.Presentation.X.Misc
{
    public interface ICrmContent
    {
        [Obsolete]
        void Detach(WebWindow parent);
        [Obsolete]
        void Attach(WebWindow parent);

        void Load(WebWindow parent);

        Content CreateContent();
    }
}
