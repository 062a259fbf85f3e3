/*
 * Layout variant that exposes the grid holding the flower items.
 */
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class FlowersLayout : LayoutBase
    {
        public RectTransform FlowersGrid;
    }
}
