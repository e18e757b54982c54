/*
 * Checks the video list's rules without a recorder or UI thread: the keyword that groups a series'
 * episodes, which titles VideoListRules keeps under each filter, device, genre and search setting,
 * and which sort a clicked column or a condition filter picks. One rules object is changed a
 * setting at a time and put back before the next, so each expected list follows from the three
 * sample titles.
 */
using System.ComponentModel;
using System.Linq;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.VideoPlugin;
using Xunit;
using Record = Obrinix.Common.Record;

namespace Obrinix.Tests.VideoPlugin
{
    public class VideoPluginTests
    {
        [Fact]
        public void Keyword_GroupsTheEpisodesOfASeries()
        {
            Keyword.Initialize();
            // The bracketed mark in front and the trailing episode number are dropped, leaving the
            // series name.
            string first = Keyword.MakeKeyword("【字】世界の車窓から #12");
            Assert.Equal("世界の車窓から", first);
            // The episode marker and bracketed tag after the same name are dropped too, so both
            // episodes share one keyword; a title sharing only its start gets its own.
            Assert.Equal(first, Keyword.MakeKeyword("世界の車窓から 第13話[再]"));
            Assert.NotEqual(first, Keyword.MakeKeyword("世界の料理"));
            // A title of marks and numbers only keeps its text.
            Assert.Equal("#1", Keyword.MakeKeyword("#1"));
        }

        /// <summary>
        /// With no genres the record's genre is null rather than an empty array, as for the title
        /// the "others" check keeps below; each genre id is paired with 0.
        /// </summary>
        static Record Title(string title, string deviceId, int newFlag = 0, int protectFlag = 0, int copyCount = 0, params int[] genres)
        {
            return new Record
            {
                title = title, DeviceId = deviceId, newFlag = newFlag, protectFlag = protectFlag, copyCount = copyCount,
                genre = genres.Length == 0 ? null : genres.Select(id => new Record.Genre(id, 0)).ToArray(),
            };
        }

        static string[] Kept(VideoListRules rules, params Record[] titles)
        {
            // Kept titles come back in the order given, which the expected arrays follow.
            return titles.Where(rules.Keeps).Select(t => t.title).ToArray();
        }

        [Fact]
        public void ListRules_KeepOnlyTheTitlesThatPassEveryFilterAndTheSearch()
        {
            var drama = Title("Mystery Drama #4", "rec", newFlag: 1, genres: 0x3000);
            var news = Title("Evening News", "rec", protectFlag: 1, copyCount: 9, genres: 0x0100);
            var local = Title("Travel Japan", null, newFlag: 1, copyCount: 1);
            var rules = new VideoListRules { Filter = FILTERLISTID.DATEFILTER };
            Assert.Equal(new[] { "Mystery Drama #4", "Evening News", "Travel Japan" }, Kept(rules, drama, news, local));

            rules.DeviceId = ApplicationInformation.LocalDeviceId;
            // The local device id keeps only the title whose DeviceId is null; an empty id turns
            // the device check off again.
            Assert.Equal(new[] { "Travel Japan" }, Kept(rules, drama, news, local));
            rules.DeviceId = string.Empty;

            rules.Filter = FILTERLISTID.NEWFILTER;
            rules.Value = 1;
            // NEWFILTER compares newFlag with Value: 1 keeps the two new titles, 0 keeps only
            // Evening News.
            Assert.Equal(new[] { "Mystery Drama #4", "Travel Japan" }, Kept(rules, drama, news, local));
            rules.Value = 0;
            Assert.Equal(new[] { "Evening News" }, Kept(rules, drama, news, local));
            rules.Filter = FILTERLISTID.LOCKFILTER;
            // LOCKFILTER keeps the protected title alone, here with Value still 0.
            Assert.Equal(new[] { "Evening News" }, Kept(rules, drama, news, local));
            rules.Filter = FILTERLISTID.DATEFILTER;
            rules.CopyableOnly = true;
            // CopyableOnly drops the drama, whose copyCount is 0, and keeps the counts 9 and 1.
            Assert.Equal(new[] { "Evening News", "Travel Japan" }, Kept(rules, drama, news, local));
            rules.CopyableOnly = false;

            // A title without genres is kept under "others" only.
            rules.Genre = ContentSort.Drama;
            Assert.Equal(new[] { "Mystery Drama #4" }, Kept(rules, drama, news, local));
            rules.Genre = ContentSort.Others;
            Assert.Equal(new[] { "Travel Japan" }, Kept(rules, drama, news, local));
            rules.Genre = ContentSort.ALL;

            rules.SearchText = "drama";
            // The lower-case search still matches "Drama", so the search ignores case.
            Assert.Equal(new[] { "Mystery Drama #4" }, Kept(rules, drama, news, local));
        }

        [Fact]
        public void ListRules_SortByTheClickedColumnOrTheConditionFiltersOrder()
        {
            SortInfo sort;
            // The column's sort key name gives the SortKey of that name, and its sort state the
            // ListSortDirection.
            Assert.True(VideoListRules.TryGetSort("Sort_By_Title", EnumGridViewColumnSortState.Ascending, out sort));
            Assert.Equal(SortKey.Sort_By_Title, sort.sortKey);
            Assert.Equal(ListSortDirection.Ascending, sort.sortMode);
            Assert.True(VideoListRules.TryGetSort("Sort_By_ContainerSize", EnumGridViewColumnSortState.Descending, out sort));
            Assert.Equal(SortKey.Sort_By_ContainerSize, sort.sortKey);
            Assert.Equal(ListSortDirection.Descending, sort.sortMode);
            // A column without a sort key (no PropertyPath) does not sort.
            Assert.False(VideoListRules.TryGetSort(string.Empty, EnumGridViewColumnSortState.Ascending, out sort));

            // A condition filter may have no sort: UPLOADOK returns false, while RECENTLYRECORDED2
            // sorts newest start first and GARGAIN by title ascending.
            Assert.False(VideoListRules.TryGetSort(FILTERLISTID.UPLOADOK, out sort));
            Assert.True(VideoListRules.TryGetSort(FILTERLISTID.RECENTLYRECORDED2, out sort));
            Assert.Equal(SortKey.Sort_By_StartDateTime, sort.sortKey);
            Assert.Equal(ListSortDirection.Descending, sort.sortMode);
            Assert.True(VideoListRules.TryGetSort(FILTERLISTID.GARGAIN, out sort));
            Assert.Equal(SortKey.Sort_By_Title, sort.sortKey);
            Assert.Equal(ListSortDirection.Ascending, sort.sortMode);
        }
    }
}
