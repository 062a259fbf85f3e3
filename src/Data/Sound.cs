using System;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Stored as integers; append new members rather than reordering them.
    /// </summary>
    public enum SoundEffectType
    {
        Single, Multiple
    }

    public enum SoundEffectSelectionType
    {
        Random, Sequential
    }
}
