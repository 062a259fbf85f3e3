/*
 * Exposes card visual roots through a static Instance set in Awake, and converts level-structure
 * coordinates into world positions for cards.
 */
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts
{
    public class VisualsContainer : MonoBehaviour
    {
        public static VisualsContainer Instance { get; private set; }
        public Transform FieldCardsRoot;
        public Transform BasePanel;
        public Transform BaseRoot;
        public Transform RemainderRoot;

        public void Awake()
        {
            Instance = this;
        }

        public static Vector3 GetCardPosition(Card card, LevelParameters levelParameters = null)
        {
            var xy = GetFieldPosition(card.LevelCard.X, card.LevelCard.Y);
            var position = new Vector3(xy.x, xy.y);
            // z = -(depth - 1) * 10, so depth 1 gives 0 and depth 3 gives -20.
            position.z = -(card.DepthLevel - 1) * 10f;

            if (levelParameters == null)
            {
                // Without explicit parameters, uses those of the current level from GameState.
                levelParameters = Static.GetLevelParameters(GameState.Get().CurrentLevel);
            }
            return position + (Vector3) (levelParameters.Offset);
        }

        public static Vector2 GetFieldPosition(float structureX, float structureY)
        {
            float coordinateScale = Static.ScreenParameters.CoordinateScale;
            // Y is negated; e.g. (2, 3) with scale 1.5 gives (3, -4.5).
            return new Vector2(structureX * coordinateScale, -structureY * coordinateScale);
        }
    }
}
