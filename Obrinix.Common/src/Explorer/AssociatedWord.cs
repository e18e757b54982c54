/*
 * Immutable pairing of a word with an integer score, both fixed at construction.
 */
namespace Obrinix.Common.Explorer
{
    public class AssociatedWord
    {
        public AssociatedWord(string word, int score)
        {
            this.Word = word;
            this.Score = score;
        }
        public string Word { get; private set; }
        public int Score { get; private set; }
    }
}
