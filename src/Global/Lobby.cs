using System;
using UnityEngine;

/// <summary>
/// The lobby panel of the shared UI; play waits while it shows.
/// </summary>
public class Lobby : MonoSingleton<Lobby>
{
    public static event Action<bool> ButtonsShown;

    [SerializeField]
    private GameObject _panel;

    public bool isShowing = true;

    public void UpdateLobbyButtons(bool show)
    {
        isShowing = show;
        _panel.SetActive(show);
        ButtonsShown.SafeInvoke(show);
    }
}
