/*
 * Defines a configuration asset, created from the editor's asset menu, extending the engine's base
 * configuration. Its fields are marked for Json.NET serialization: two fish speed multipliers, a
 * starting-lives count limited to 1–10 in the inspector, and a combo count for spawning currency.
 */
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    [CreateAssetMenu(fileName = "New fish game configuration", menuName = "Hyper Engine/Fish game configuration file", order = 90)]
    public class FishGameConfig : BaseGameConfiguration
    {
        [JsonProperty]
        public float BadFishSpeedMultiplier = 2f;

        [JsonProperty]
        public float GoodFishSpeedMultiplier = 1f;

        [JsonProperty]
        [Range(1, 10)]
        public int StartingLives = 5;

        [JsonProperty]
        public int CombosToSpawnCurrency = 5;
    }
}
