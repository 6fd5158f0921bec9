using System;
using System.IO;
using IXRIRIX.Common.Localization;
using IXRIRIX.Localization;
using Xunit;

namespace Core.Tests
{
    // Numbers as users type them become one international number, valid in its country and shown in the usual groups.
    public class PhoneNumberTests
    {
        static PhoneNumberTests()
        {
            AreaProvider.Initialize(new SqliteAreaProvider(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Areas.db")));
        }

        [Theory]
        [InlineData("(212) 555-0809", 1212, "+12125550809", null)]
        [InlineData("+1 (312) 555-0103", 0, "+13125550103", null)]
        [InlineData("0031 20 555 0101", 0, "+31205550101", null)]
        [InlineData("+46 (0)8 555 0101", 0, "+4685550101", null)]
        [InlineData("0113 496 0301", 4420, "+441134960301", null)]
        [InlineData("01632 960555", 4420, "+441632960555", null)]
        [InlineData("+44 800 600006", 0, "+44800600006", null)]
        [InlineData("07911 123456", 4420, "+447911123456", "07911 123456")]
        public void TypedNumberIsNormalised(string typed, int areaId, string e164, string display)
        {
            var number = AreaProvider.Default.CreateNumber(typed, areaId == 0 ? null : AreaProvider.Default.FindAreaById(areaId));

            Assert.True(number.IsValid);
            Assert.Equal(e164, number.E164);
            if (display != null) Assert.Equal(display, number.DisplayTel);
        }
    }
}
