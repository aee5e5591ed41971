using UnityEngine;

public class GameStarter : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Loads sub scene 2 as soon as this object starts.
        MonoSingleton<SharedUi>.instance.LoadSubScene(2);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
