/*
 * Swaps the face mesh and material of jack, queen and king cards to match the current language's
 * rank letter. Whenever the localization library raises its localize event, every card in the
 * level state is visited. For each face card, the rank and the language code give a letter, the
 * letter and suit give a mesh name looked up in Meshes, and the letter picks one of two materials.
 * The static renderer and the skinned renderer of a card both receive the same mesh and first
 * material.
 */
using System;
using System.Linq;
using I2.Loc;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class CardsLocalizator : ManagerBase
    {
        public Material MainMaterial;
        public Material AdditionalMaterial;
        /// <summary>
        /// Searched by name; each name built by GetMeshName must match exactly one entry.
        /// </summary>
        public Mesh[] Meshes;

        public void Awake()
        {
            // Localization runs on every localize event raised by the library, not only at
            // startup.
            LocalizationManager.OnLocalizeEvent += LocalizeAll;
        }

        public void LocalizeAll()
        {
            foreach (var card in LevelState.GetAllCards())
                LocalizeCard(card);
        }

        private void LocalizeCard(Card card)
        {
            if (ShouldBeLocalized(card.CardInfo))
            {
                var letter = GetLetter(card.CardInfo, LocalizationManager.CurrentLanguageCode);
                var meshName = GetMeshName(card.CardInfo.Suit, letter);
                // Single throws if no mesh, or more than one mesh, carries the name.
                var mesh = Meshes.Single(a => a.name == meshName);
                var material = GetMaterial(letter);
                card.FilterMesh.GetComponent<MeshFilter>().sharedMesh = mesh;
                var meshRenderer = card.FilterMesh.GetComponent<MeshRenderer>();
                // Only the first material slot is replaced and the second is kept, so both
                // renderers must already have at least two materials.
                meshRenderer.sharedMaterials = new Material[] { material, meshRenderer.sharedMaterials[1] };
                var skinnedMeshRenderer = card.SkinnedMesh.GetComponent<SkinnedMeshRenderer>();
                skinnedMeshRenderer.sharedMesh = mesh;
                skinnedMeshRenderer.sharedMaterials = new Material[] { material, skinnedMeshRenderer.sharedMaterials[1] };
            }
        }

        private bool ShouldBeLocalized(CardInfo card)
        {
            return card.Rank == CardRank.Jack || card.Rank == CardRank.Queen || card.Rank == CardRank.King;
        }

        /// <summary>
        /// German and French get their own letters for jack and queen, and French also for king.
        /// Any other language code falls back to J, Q or K. Other ranks throw, though LocalizeCard
        /// only calls this for the three face ranks.
        /// </summary>
        private string GetLetter(CardInfo card, string languageCode)
        {
            if (card.Rank == CardRank.Jack)
            {
                switch (languageCode)
                {
                    case "de": return "B";
                    case "fr": return "V";
                    default: return "J";
                }
            }

            if (card.Rank == CardRank.Queen)
            {
                switch (languageCode)
                {
                    case "de":
                    case "fr":
                        return "D";
                    default: return "Q";
                }
            }

            if (card.Rank == CardRank.King)
            {
                switch (languageCode)
                {
                    case "fr":
                        return "R";
                    default: return "K";
                }
            }

            throw new Exception("Not supported letter localization for card: " + card.name);
        }

        /// <summary>
        /// The four language-specific letters use a fixed table per suit. The default letters build
        /// the name from the suit's first letter in lower case plus the rank number, e.g. Hearts
        /// with K gives h13. A suit missing from the table falls through to the throw.
        /// </summary>
        private string GetMeshName(CardSuit suit, string letter)
        {
            if (letter == "B")
            {
                if (suit == CardSuit.Clubs)
                    return "d01";
                if (suit == CardSuit.Diamonds)
                    return "h05";
                if (suit == CardSuit.Hearts)
                    return "h01";
                if (suit == CardSuit.Spades)
                    return "h10";
            }

            else if (letter == "D")
            {
                if (suit == CardSuit.Clubs)
                    return "d02";
                if (suit == CardSuit.Diamonds)
                    return "h06";
                if (suit == CardSuit.Hearts)
                    return "h02";
                if (suit == CardSuit.Spades)
                    return "h11";
            }

            else if (letter == "V")
            {
                if (suit == CardSuit.Clubs)
                    return "d03";
                if (suit == CardSuit.Diamonds)
                    return "h07";
                if (suit == CardSuit.Hearts)
                    return "h03";
                if (suit == CardSuit.Spades)
                    return "h12";
            }

            else if (letter == "R")
            {
                if (suit == CardSuit.Clubs)
                    return "d04";
                if (suit == CardSuit.Diamonds)
                    return "h08";
                if (suit == CardSuit.Hearts)
                    return "h04";
                if (suit == CardSuit.Spades)
                    return "h13";
            }

            else if (letter == "J")
            {
                return suit.ToString().ToLower()[0] + "11";
            }
            else if (letter == "Q")
            {
                return suit.ToString().ToLower()[0] + "12";
            }
            else if (letter == "K")
            {
                return suit.ToString().ToLower()[0] + "13";
            }

            throw new Exception("Not supported letter: " + letter);
        }

        /// <summary>
        /// The language-specific letters use AdditionalMaterial; J, Q and K use MainMaterial.
        /// </summary>
        private Material GetMaterial(string letter)
        {
            if (letter == "B" ||
                letter == "D" ||
                letter == "V" ||
                letter == "R")
            {
                return AdditionalMaterial;
            }

            return MainMaterial;
        }
    }
}
