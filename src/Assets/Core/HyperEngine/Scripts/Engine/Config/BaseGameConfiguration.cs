/*
 * Declares an empty abstract ScriptableObject base for game configuration.
 */
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine.Config
{
    public abstract class BaseGameConfiguration : ScriptableObject
    {
    }
}
