using UnityEngine;

public class GameStarter : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Loads the game scene as soon as this object starts.
        MonoSingleton<SharedUi>.instance.LoadSubScene(SharedUi.GameSceneIndex);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
