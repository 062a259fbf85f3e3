using System;

namespace Assets.Plugins.EntityToPlayerPrefs
{
    /// <summary>
    /// A field or property that PlayerPrefsMapper saves and loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PlayerPrefsFieldAttribute : Attribute
    {
    }

    /// <summary>
    /// The member whose value tells entities of one type apart in their keys.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PlayerPrefsEntityIdAttribute : Attribute
    {
    }
}
