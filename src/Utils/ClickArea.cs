/*
 * A UI Graphic that clears its mesh, so it draws nothing but can still be hit by UI raycasts over
 * its rectangle.
 */
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    public class ClickArea : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
