using Obrinix.Presentation.VideoPlugin;
using Xunit;

namespace Obrinix.Tests.VideoPlugin
{
    public class VideoPluginTests
    {
        [Fact]
        public void Keyword_GroupsTheEpisodesOfASeries()
        {
            Keyword.Initialize();
            string first = Keyword.MakeKeyword("【字】世界の車窓から #12");
            Assert.Equal("世界の車窓から", first);
            Assert.Equal(first, Keyword.MakeKeyword("世界の車窓から 第13話[再]"));
            Assert.NotEqual(first, Keyword.MakeKeyword("世界の料理"));
            // A title of marks and numbers only keeps its text.
            Assert.Equal("#1", Keyword.MakeKeyword("#1"));
        }
    }
}
