using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Meta
{
    /// <summary>
    /// One slot of a generated level set: a difficulty group and a level within it.
    /// </summary>
    public class LevelSave
    {
        public int Difficulty;
        public int LevelIndex;
    }

    public class PlayerProgress
    {
        public int Level = 1;
        public int HighScore;
        public List<int> UnlockedBosses = new List<int>();
        public List<LevelSave> SavedLevels;
    }

    /// <summary>
    /// The progress is kept as JSON in one PlayerPrefs key and read once; after that the same object
    /// is handed out, so changes not yet saved carry across scene loads.
    /// </summary>
    public static class PlayerProgression
    {
        private const string ProgressKey = "PlayerProgress";
        private static PlayerProgress _current;

        public static PlayerProgress LoadPlayerProgress()
        {
            if (_current == null)
            {
                _current = JsonConvert.DeserializeObject<PlayerProgress>(PlayerPrefs.GetString(ProgressKey)) ?? new PlayerProgress();
            }
            return _current;
        }

        public static void SavePlayerProgress(PlayerProgress progress)
        {
            _current = progress;
            PlayerPrefs.SetString(ProgressKey, JsonConvert.SerializeObject(progress));
        }
    }
}
