/*
 * Asset describing one card face: an id, rank and suit, plus the mesh that Card.ApplyCardInfo puts
 * on both of its renderers.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class CardInfo : ScriptableObject
    {
        public string Id;
        public CardRank Rank;
        public CardSuit Suit;
        public Mesh Mesh;
    }
}
