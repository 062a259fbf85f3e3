/*
 * Asset recording the active build target and build mode; DataMigrator reads the active target's
 * platform.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class BuildState : ScriptableObject
    {
        public BuildTarget ActiveBuildTarget;
        public BuildMode ActiveBuildMode;
    }
}
