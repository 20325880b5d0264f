using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Tool;
using UnityEngine;

namespace ChatBase
{
    public class WordFilter
    {
        public static Delegate_Filter FilterFn;
        /// <summary>
        /// Matches the empty position between any two characters of an escaped word, so Replace
        /// inserts a gap pattern there: "abc" becomes "a[^0-9A-ZZa-z]*b[^0-9A-ZZa-z]*c".
        /// </summary>
        private static readonly Regex REGEX_NOP = new Regex(@"(?<=^(?:\\.|[^\\])+)(?=.)", RegexOptions.Compiled);
        private static readonly Regex REGEX_LETTER_NUMBER_END = new Regex("[0-9A-Za-z]$", RegexOptions.Compiled);
        private static readonly Regex REGEX_LETTER_NUMBER_START = new Regex("^[0-9A-Za-z]", RegexOptions.Compiled);
        private static Regex _regex = null;
        private static string[] _words = null;
        private static string[] m_KeyWords;
        
        public WordFilter()
        {
        }

        /// <summary>
        /// Built on first use after each setWordsFilter call.
        /// </summary>
        private static Regex InitBadWordsRegex()
        {
            if (null == _regex)
            {
                _regex = new Regex(GetRegexFromBadWordString(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
            return _regex;
        }

        public static bool hasblockwords(string raw)
        {
            return InitBadWordsRegex().Match(raw).Success;
        }

        public static string wordsfilter(string raw)
        {
            return InitBadWordsRegex().Replace(raw, "***");
        }

        public static IEnumerable<string> getblockwords(string raw)
        {
            foreach (Match w in InitBadWordsRegex().Matches(raw))
            {
                yield return w.Value;
            }
        }

        /// <summary>
        /// Each word becomes one alternative wrapped in runs of non-alphanumerics, so surrounding
        /// symbols are matched and masked with the word. Words are matched as plain text.
        /// </summary>
        private static string GetRegexFromBadWordString()
        {
            StringBuilder pattern = new StringBuilder();
            string[] badWords = GetBadWords();
            foreach (string word in badWords)
            {
                if (word.Length == 0)
                {
                    continue;
                }
                // Words that are one character long or end in a letter or digit are matched
                // literally, without gaps between their characters.
                if (word.Length == 1)
                {
                    pattern.AppendFormat("|[^0-9A-ZZa-z]*({0})[^0-9A-ZZa-z]*", Regex.Escape(word));
                    continue;
                }
                else if (REGEX_LETTER_NUMBER_END.IsMatch(word))
                {
                    pattern.AppendFormat("|[^0-9A-ZZa-z]*({0})[^0-9A-ZZa-z]*", Regex.Escape(word));
                    continue;
                }
                else if (REGEX_LETTER_NUMBER_START.IsMatch(word))
                {
                    string gapPattern = REGEX_NOP.Replace(Regex.Escape(word), "[^0-9A-ZZa-z]*");
                    pattern.AppendFormat("|[^0-9A-ZZa-z]*({0})[^0-9A-ZZa-z]*", gapPattern);
                    continue;
                }
                else
                {
                    string gapPattern = REGEX_NOP.Replace(Regex.Escape(word), "[^0-9A-ZZa-z]*");
                    pattern.AppendFormat("|[^0-9A-ZZa-z]*({0})[^0-9A-ZZa-z]*", gapPattern);
                    continue;
                }
            }
            // Drops the leading "|" of the first alternative. With no words the pattern matches
            // nothing.
            if (pattern.Length > 0)
            {
                pattern.Remove(0, "|".Length);

            }
            else
            {
                pattern.Append("(?!)");
            }
            return pattern.ToString();
        }

        public static void setWordsFilter(string str)
        {
            // The configured list is split on '、'; doubled or trailing separators give empty
            // entries, which the pattern builder skips.
            _words = str.Split('、');
            _regex = null;
        }


        private static string[] GetBadWords()
        {
            if (null == _words || _words.Length < 1)
            {
                DebugTool.LogError("no bad words?");
                return new string[0];
            }
            else
            {
                return _words;
            }
        }

        public static void SetKeyWords(string[] arr)
        {
            m_KeyWords = arr;
            FilterFn = ReplaceWordFilter;
        }

        /// <summary>
        /// Runs the keyword pass once per character of the original content, so masking that
        /// exposes another keyword is caught on a later pass.
        /// </summary>
        public static string ReplaceWordFilter(string content)
        {
            string filtered = content;
            for (int j = 0; j < content.Length; j++)
            {
                filtered = ReplaceFirstKeyword(filtered);
            }
            return filtered;
        }

        private static string ReplaceFirstKeyword(string temp)
        {
            for (int i = 0; i < m_KeyWords.Length; i++)
            {
                // Contains is case-sensitive while the replacement ignores case, so only an
                // exact-case hit triggers masking; the first keyword found ends the pass. Empty
                // keywords are skipped, and keywords are matched as plain text.
                if (m_KeyWords[i].Length > 0 && temp.Contains(m_KeyWords[i]))
                {
                    return (new Regex(Regex.Escape(m_KeyWords[i]), RegexOptions.IgnoreCase | RegexOptions.Compiled)).Replace(temp, "***");
                }
            }
            return temp;
        }
    }
}
