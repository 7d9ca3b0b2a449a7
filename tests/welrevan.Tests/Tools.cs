/*
 * Checks that full pinyin keeps non-Chinese characters and that the short form gives lowercase
 * initials.
 */
using welrevan.Common;
using Xunit;

namespace welrevan.Tests
{
    public class Tools
    {
        [Fact]
        public void PinyinGivesFullAndInitialsAndKeepsOtherCharacters()
        {
            Assert.Equal("linyi-A1", pinyin.cnToPinYin("临沂-A1"));
            Assert.Equal("hz", pinyin.cnToShortPinYin("杭州"));
        }
    }
}
