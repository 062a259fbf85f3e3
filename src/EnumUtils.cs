/*
 * Extension and parsing helpers for cards and languages. They enumerate suits and ranks, test rank
 * adjacency with wraparound, parse suit letters and numeric rank strings, and map Language values
 * to and from language tag strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public static class EnumUtils
    {
        public static IEnumerable<CardSuit> GetCardSuitValues()
        {
            return Enum.GetValues(typeof(CardSuit)).Cast<CardSuit>();
        }

        public static IEnumerable<CardRank> GetCardRankValues()
        {
            return Enum.GetValues(typeof(CardRank)).Cast<CardRank>();
        }

        /// <returns>True if cards are going after each other, like 10, 11. For ex. 13, 1 is also a sequence.</returns>
        public static bool IsAdjacent(this CardRank rank1, CardRank rank2)
        {
            // Ranks 10 and 11 give delta 1, and 13 and 1 give delta 12, so both are adjacent; 2
            // and 4 give 2, which is not.
            var delta = Mathf.Abs((int) rank1 - (int) rank2);
            return (delta == 1 || delta == 12);
        }

        /// <returns>CardSuit enum value. Valid chars: C, D, H, S</returns>
        public static CardSuit ParseCardSuit(char suitChar)
        {
            // The match is case-sensitive, so 'c' throws.
            switch (suitChar)
            {
                case 'C':
                    return CardSuit.Clubs;
                case 'D':
                    return CardSuit.Diamonds;
                case 'H':
                    return CardSuit.Hearts;
                case 'S':
                    return CardSuit.Spades;
                default:
                    throw new Exception("No supported suitChar: " + suitChar);
            }
        }

        /// <returns>CardRank enum value. Valid strings: numeric rank values</returns>
        public static CardRank ParseCardRank(string rankString)
        {
            int rankValue;
            if (int.TryParse(rankString, out rankValue))
            {
                // Any integer is cast to CardRank as is, even one that no named rank has.
                return (CardRank) rankValue;
            }

            // Non-numeric text such as "K" throws instead of returning a default.
            throw new Exception("Can't parse rank string: " + rankString);
        }

        public static string GetLanguageId(Language language)
        {
            switch (language)
            {
                case Language.English:
                    return "en-US";
                case Language.German:
                    return "de-DE";
                case Language.French:
                    return "fr-FR";
                case Language.Italian:
                    return "it-IT";
                case Language.Other:
                    return "ot-OT";
                default:
                    throw new Exception("Not supported debug language:" + language);
            }
        }

        public static Language GetLanguage(string languageId)
        {
            // Only the de and fr prefixes are recognised; any other id, such as "it-IT", returns
            // English, and a null id throws.
            if (languageId.StartsWith("de"))
            {
                return Language.German;
                
            }
            if (languageId.StartsWith("fr"))
            {
                return Language.French;
            }
            return Language.English;
        }
    }
}
