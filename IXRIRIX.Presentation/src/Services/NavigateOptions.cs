/*
 * Describes a navigation target, given either by view type or by view role, one constructor each,
 * so the other stays null. The context is fixed at construction; the title and state can be set
 * later.
 */
using System;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Services
{
    public class NavigateOptions
    {
        public NavigateOptions(Type viewType, Object context)
        {
            ViewType = viewType;
            Context = context;
        }

        public NavigateOptions(String viewRole, Object context)
        {
            ViewRole = viewRole;
            Context = context;
        }

        public String CustomTitle { get; set; }

        public StateObject State { get; set; }

        public Type ViewType { get; }

        public Object Context { get; }

        public String ViewRole { get; }
    }
}
