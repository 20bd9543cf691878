/*
 * Checks the helpers that turn EnumSheetStatus values into their description text and back, and
 * that read cell text as numbers, falling back to zero.
 */
using System;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    // The status dropdown shows each EnumSheetStatus by its description and maps the
    // chosen text back through these two rules.
    public class FunctionsTests
    {
        [Fact]
        public void SheetStatusDescriptionsRoundTrip()
        {
            Assert.Equal("Needs review", Functions.GetEnumDescription(EnumSheetStatus.needs_review));
            Assert.Equal(EnumSheetStatus.level2_review, Functions.GetEnumValueFromDescription<EnumSheetStatus>("Level 2 review"));
        }

        [Fact]
        public void UnknownStatusTextIsRefused()
        {
            // Text that matches no status description is refused with ArgumentException rather
            // than mapped to some default status.
            Assert.Throws<ArgumentException>(() => Functions.GetEnumValueFromDescription<EnumSheetStatus>("Reviewed"));
        }

        [Fact]
        public void CellValuesThatAreNotNumbersReadAsZero()
        {
            Assert.Equal(12, Functions.CellValueToInt("12"));
            // Decimal text is not read as an integer: it gives 0, not 12 or 13.
            Assert.Equal(0, Functions.CellValueToInt("12.5"));
            Assert.Equal(0d, Functions.CellValueToDouble("n/a"));
        }
    }
}
