using Obrinix.Presentation.ComDef;
using Xunit;

namespace Obrinix.Tests.ComDef
{
    public class ComDefTests
    {
        [Fact]
        public void TitleSort_IgnoresAribSymbols_AndCutsToEightCharacters()
        {
            // U+E193 is the broadcast "new" mark; it must not move a title in the list.
            Assert.Equal(0, CSpecialFontTitleSort.SpecialCompare("\uE193News", "News"));
            Assert.True(CSpecialFontTitleSort.SpecialCompare("\uE193Beta", "Alpha") > 0);
            Assert.Equal(0, CSpecialFontTitleSort.SpecialCompareEx("Abcdefgh-1", "Abcdefgh-2"));
        }
    }
}
