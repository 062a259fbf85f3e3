/*
 * Build settings asset for one target platform: identifiers, a review URL and version numbers,
 * with the Android version code and iOS build number kept as separate fields.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class BuildTarget : ScriptableObject
    {
        public TargetPlatform Platform;

        public string BundleId;
        public string InAppProductId;
        public string ReviewUrl;

        // Build Info
        [Header("Build Info")]
        public string BundleVersion;
        public int AndroidVersionCode;
        public string iOSBuildNumber;
    }
}
