/*
 * Splits a target string into a list of Word items.
 */
using System.Collections.Generic;

namespace Obrinix.Common.Explorer
{
    public interface IDescriptionAnalyzer
    {
        IList<Word> Extract(string target);
    }
}
