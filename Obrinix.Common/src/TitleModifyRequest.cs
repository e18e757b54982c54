/*
 * Bundles a record with a new title, two integer flags and two favorite/watch-later choices for a
 * title change.
 */
namespace Obrinix.Common
{
    public class TitleModifyRequest
    {
        public TitleModifyRequest(Record record, string title, int protectFlag, int newFlag, bool isFavorite, bool isWatchLater)
        {
            this.record = record;
            this.title = title;
            this.protectFlag = protectFlag;
            this.newFlag = newFlag;
            this.isFavorite = isFavorite;
            this.isWatchLater = isWatchLater;
        }
        public Obrinix.Common.Record record { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Passed through as given; this class does not check its range.
        /// </summary>
        public int protectFlag { get; set; }
        public int newFlag { get; set; }
        public bool isFavorite { get; set; }
        public bool isWatchLater { get; set; }
    }
}
