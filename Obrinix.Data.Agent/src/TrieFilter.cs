/*
 * Keeps a character trie of the words added and reports whether any of them occurs as a substring
 * of a text. AddKey walks the trie, creates one child per new character and marks the last node.
 * HasBadWord starts a walk at every position of the text and stops at the first marked node.
 */
using System.Collections.Generic;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Word filter: a trie of the words added; a text has a bad word when any of them occurs in
    /// it.
    /// </summary>
    internal sealed class TrieFilter
    {
        private sealed class Node
        {
            public readonly Dictionary<char, Node> Children = new Dictionary<char, Node>();
            public bool IsEnd;
        }

        private readonly Node root = new Node();

        public void AddKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            Node node = root;
            foreach (char c in key)
            {
                Node next;
                if (!node.Children.TryGetValue(c, out next))
                {
                    next = new Node();
                    node.Children.Add(c, next);
                }
                node = next;
            }
            node.IsEnd = true;
        }

        public bool HasBadWord(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            for (int start = 0; start < text.Length; start++)
            {
                Node node = root;
                for (int i = start; i < text.Length; i++)
                {
                    // Example: with "ab" added, the text "xaby" fails at start 0 on 'x'. From
                    // start 1 it follows 'a' and then 'b', and returns true at the marked node.
                    // Matching compares exact characters, so it is case-sensitive.
                    if (!node.Children.TryGetValue(text[i], out node))
                    {
                        break;
                    }
                    if (node.IsEnd)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
