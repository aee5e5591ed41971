using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The UI root kept across scene loads; it loads the sub scenes.
/// </summary>
public class SharedUi : MonoSingleton<SharedUi>
{
    public const int GameSceneIndex = 2;

    /// <summary>
    /// Set once the run has been continued with a rewarded ad; cleared on game over.
    /// </summary>
    public bool DidContinue;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void LoadSubScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    /// <summary>
    /// Straight to play hides the lobby; otherwise the game waits behind the lobby until Play.
    /// </summary>
    public void ReloadGameScene(bool straightToPlay)
    {
        Lobby.instance.UpdateLobbyButtons(!straightToPlay);
        LoadSubScene(GameSceneIndex);
    }

    public void HideLobbyButtons()
    {
        Lobby.instance.UpdateLobbyButtons(false);
    }
}
