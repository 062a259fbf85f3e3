/*
 * Base for layout variants, each tagged with a screen type.
 */
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class LayoutBase : MonoBehaviour
    {
        public LayoutScreenType ScreenType;
    }
}
