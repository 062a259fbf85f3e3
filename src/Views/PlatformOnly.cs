/*
 * Marks an object with the TargetPlatform it is meant for, and holds nothing else.
 */
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class PlatformOnly : MonoBehaviour
    {
        public TargetPlatform Platform;
    }
}
