/*
 * Declares chapter reads, saves and deletes for a Record. Only reads and saves have events here:
 * GetChapterCompleted carries a Chapter, and SaveChapterCompleted carries no data.
 */
using Obrinix.Common;

namespace Obrinix.Data
{
    public interface IChapterAgent
    {
        event System.EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;
        event System.EventHandler<AsyncEventWithNoDataArgs> SaveChapterCompleted;

        void GetChapterAsync(Record record);
        void SaveChapterAsync(string moveObjId, Chapter chp);
        void DeleteChapterAsync(Record record);
    }
}
