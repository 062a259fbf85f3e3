/*
 * Each time the item is enabled, tints its image white with full alpha for an unlocked flower, or
 * with the configured locked-flower alpha otherwise.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace Assets.Scripts.Views
{
    public class FlowerGridItem : MonoBehaviour
    {
        public Flower Flower;
        public Image FlowerImage;

        public void OnEnable()
        {
            FlowerImage.color = Color.white.SetA(Flower.IsUnlocked ? 1f : Static.GameParameters.LockedFlowerAlphaInGrid);
        }
    }
}
