/*
 * Spawns and replaces the slime object on a HyperGame base typed with the fish data and
 * configuration. LoadSlime destroys the previous instance, instantiates the prefab under this
 * transform and remembers the index. It then applies that slime setup through
 * SlimeBallController's static instance. ReloadSlime repeats the last index, and boss selection
 * events call LoadSlime.
 */
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using UnityEngine;

public class SlimeLoader : HyperGame<FishGameData, FishGameConfig>
{
    public static SlimeLoader instance;

    [SerializeField]
    private GameObject _slimePrefab;
    private GameObject _currentSlime;
    private int _currentIndex;
    int _tempIndex = 10;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SlimeScollItem.BossSelected += LoadSlime;
    }

    public void ReloadSlime()
    {
        LoadSlime(_currentIndex);
    }

    public void LoadSlime(int index)
    {
        
        if (_currentSlime != null)
        {
            // Unity's Destroy is deferred to the end of the frame, so old and new slime briefly
            // coexist.
            Destroy(_currentSlime);
        }
        _currentSlime = Instantiate(_slimePrefab, this.transform);
        _currentIndex = index;
        SlimeBallController.instance.SetSlimeMaterial(index);
    }

    void OnDestroy()
    {
        SlimeScollItem.BossSelected -= LoadSlime;
    }
    
    protected override void OnHyperHighScoreRecord(int newHighScore)
    {
    }
}
