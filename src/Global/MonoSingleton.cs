using UnityEngine;

/// <summary>
/// The last instance to wake is the static instance.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance;

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}
