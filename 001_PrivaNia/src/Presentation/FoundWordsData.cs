/*
 * Keeps a runtime list of words in a shared asset. Callers can add words, check for a word, count
 * the words, and clear the list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrivaNia.Presentation
{
    [CreateAssetMenu(fileName = "Found Words Data", menuName = "ScriptableObjects/Inputs-Outputs/Specific/Found Words Data")]
    public class FoundWordsData : ScriptableObject
    {
        /// <summary>
        /// Private and not serialized, so the list is never saved into the asset and starts empty
        /// in each session.
        /// </summary>
        private List<string> words = new List<string>();

        public int TotalWords => words.Count;

        /// <summary>
        /// Compares with the default string equality, which is case-sensitive.
        /// </summary>
        public bool CheckWordExists(string word)
        {
            return words.Contains(word);
        }

        /// <summary>
        /// Does not check for duplicates; call CheckWordExists first if a word must be counted only
        /// once, since TotalWords counts every entry.
        /// </summary>
        public void AddWord(string word)
        {
            words.Add(word);
        }

        public void Clear()
        {
            words.Clear();
        }
    }
}
