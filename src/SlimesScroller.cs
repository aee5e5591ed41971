/*
 * Fills the boss selection list on start. Old items are destroyed, and then one item per boss slot
 * is spawned, with a thumbnail and an availability taken from the unlocked-boss list. The first
 * unlocked boss loads one frame later, and a no-slimes panel appears when none are unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.UI;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SlimesScroller : HyperGame<FishGameData, FishGameConfig>
{
   [SerializeField]  private GameObject _itemPrefab;
   [SerializeField]  private Transform _itemsContainer;
   [SerializeField]  private GameObject _noSlimesUI;
   [SerializeField]  private Sprite[] _thumbs;
   
   public int BossesAmount = 10;
   private bool _defaultBossLoaded;
   
   protected override void OnHyperHighScoreRecord(int newHighScore)
   {
   }

   void Start()
   {
      //Destroying dynamicly created old items
      foreach (Transform child in _itemsContainer)
      {
         Destroy(child.gameObject);
      }
      ItemsCreation();
   }

   void ItemsCreation()
   {
      for(var i = 0; i < BossesAmount; i++)
      {
         SlimeScollItem newItem = Instantiate(_itemPrefab, _itemsContainer).GetComponent<SlimeScollItem>();
         // Slot i maps to boss index i + 10, so the default 10 slots cover indices 10 to 19.
         int index = i + 10;
         newItem.BossIndex = index;
         
         bool hasBoss = false;
         if (Progression.UnlockedBosses.Contains(index))
         {
            hasBoss = true;
            //Loading first item
            if (!_defaultBossLoaded)
            {
               StartCoroutine(LoadSlimeDelayed(index));
               _defaultBossLoaded = true;
            }
         }
         newItem.SetAvailable(hasBoss);
         // _thumbs needs at least BossesAmount entries, one per slot.
         newItem.SetThumbnail(_thumbs[i]);
      }

      if (!_defaultBossLoaded)
      {
         _noSlimesUI.SetActive(true);
      }
   }

   IEnumerator LoadSlimeDelayed(int bossIndex)
   {
      // Waits one frame so the load runs after this Start has finished.
      yield return null;
      SlimeLoader.instance.LoadSlime(bossIndex);
   }
}
