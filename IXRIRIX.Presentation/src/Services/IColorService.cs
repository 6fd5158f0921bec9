/*
 * Color lookups the presentation layer reaches through ColorService.Default. Any replacement
 * implementation must supply conceptual, hook-state, name-based, record-type, contact-type and
 * log-level colors.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Presentation.Services
{
    public interface IColorService
    {
        UcColor GetConceptualColorColor(ConceptualColor color);

        UcColor GetHookStateColor(HookState hookState);

        UcColor GetColorByName(string name);

        UcColor GetRecordTypeColor(string name);

        UcColor GetContactTypeColor(string name);

        UcColor GetLogLevelColor(LogLevel level);
    }
}
