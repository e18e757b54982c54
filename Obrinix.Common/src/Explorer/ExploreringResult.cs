/*
 * Pairs an original word with its list of associated words; the list reference is stored as
 * passed, so it can be null.
 */
using System.Collections.Generic;

namespace Obrinix.Common.Explorer
{
    public class ExploreringResult
    {
		public ExploreringResult(string originalWord, IList<AssociatedWord> results)
		{
			OriginalWord = originalWord;
			AssociateWords = results;
		}

		public string OriginalWord { get; private set; }
        public IList<AssociatedWord> AssociateWords { get; private set; }
    }
}
