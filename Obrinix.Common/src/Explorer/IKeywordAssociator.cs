/*
 * Declares a keyword-association contract for a given user; its methods return void, so results
 * are delivered through the completion event.
 */
using System;

namespace Obrinix.Common.Explorer
{
    public interface IKeywordAssociator
    {
        event EventHandler<AsyncEventWithDataArgs<ExploreringResult>> AssociationCompleted;
        bool IsAssociating { get; }
        void AssociateAsnyc(string keyword, string userid);
        void CancelAssociateAsync();
        void PrimitiveAsync(string keyword, string userid);
    }
}
