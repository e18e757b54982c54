/*
 * Holds a keyword together with its word type and sub-type codes; all three are assigned only in
 * the constructor, so an instance does not change afterwards.
 */
using System;

namespace Obrinix.Common.Explorer
{
    public class Word
    {
        public Word(String keyword, WordTypeCode wordType, SubWordTypeCode subWordType)
        {
            this.Keyword = keyword;
            this.WordType = wordType;
            this.SubWordType = subWordType;
        }

        public String Keyword { get; private set;}

        public WordTypeCode WordType { get; private set; }

        public SubWordTypeCode SubWordType { get; private set; }
    }
}
