/*
 * Checks with xUnit that the ValdeFen.Data helpers return a default (0, empty string, null or
 * false) for bad or null input instead of throwing, keep quoted separators when splitting, and
 * escape SQL quotes and LIKE characters.
 */
using ValdeFen.Data;
using Xunit;

namespace DbBackupS3.Tests
{
    public class ValdeFenDataTests
    {
        [Fact]
        public void ConversionsFallBackInsteadOfThrowing()
        {
            Assert.Equal(12, NumberUtils.ParseInt(" 12 "));
            Assert.Equal(0, NumberUtils.ParseInt("x"));
            Assert.Equal(0L, NumberUtils.ParseLong(null));
            Assert.Equal(0m, NumberUtils.ParseDecimal("1e"));
            Assert.Equal(0d, NumberUtils.ParseDouble("abc"));
            Assert.True(NumberUtils.IsNumeric("1,000.5"));
            Assert.False(NumberUtils.IsNumeric(null));

            Assert.Equal("a b", StringUtils.Parse("  a b "));
            Assert.Equal("", StringUtils.Parse(null));

            Assert.Null(DateUtils.Parse("not a date"));
            Assert.Null(DateUtils.ToShortDateString(null));
            Assert.Null(DateUtils.ToCultureShortDatetime("not a date"));

            Assert.True(BooleanUtils.Parse("True"));
            Assert.False(BooleanUtils.Parse("yes"));
            Assert.False(BooleanUtils.Parse(null));
            // ParseNullIgnore reads a null as true, unlike Parse.
            Assert.True(BooleanUtils.ParseNullIgnore(null));
        }

        [Fact]
        public void SplitKeepsQuotedSeparatorsAndSkipsEmptyFields()
        {
            // The quotes are stripped, the leading space trimmed, and the empty field between the
            // commas dropped.
            Assert.Equal(new[] { "a", "b,c", "d" },
                StringUtils.Split("a, \"b,c\",,d", new[] { ',' }, new[] { '"' }));
        }

        [Fact]
        public void SqlStringEscapesQuotesAndLikeCharacters()
        {
            Assert.Equal("O''Brien", SqlString.Convert("O'Brien"));
            Assert.Equal(@"C:\\", SqlString.Convert(@"C:\"));
            // With a backslash as escape, %, _ and [ get a prefix, a backslash becomes four, and
            // the quote is doubled.
            Assert.Equal(@"1\%\_\[\\\\''", SqlString.ConvertEscape(@"1%_[\'", @"\"));
            Assert.Null(SqlString.ConvertEscape(null, @"\"));
        }
    }
}
