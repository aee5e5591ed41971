using Assets.Core.HyperEngine.Scripts.Meta;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.UnityObjects
{
    /// <summary>
    /// Base of a scene's game controller: the player's saved progress and the score of the run.
    /// </summary>
    public abstract class HyperGame<TData, TConfig> : MonoBehaviour
    {
        public PlayerProgress Progression => PlayerProgression.LoadPlayerProgress();

        public int FinalScore { get; private set; }

        /// <summary>
        /// A score above the high score becomes the new high score and is saved.
        /// </summary>
        public void SetScore(int score)
        {
            FinalScore = score;
            OnHyperScoreChanged(score);
            if (score > Progression.HighScore)
            {
                Progression.HighScore = score;
                PlayerProgression.SavePlayerProgress(Progression);
                OnHyperHighScoreRecord(score);
            }
        }

        public void IncreaseScore(int amount)
        {
            SetScore(FinalScore + amount);
        }

        protected virtual void OnHyperScoreChanged(int newScore)
        {
        }

        protected abstract void OnHyperHighScoreRecord(int newHighScore);

        protected virtual void OnHyperDestroy()
        {
        }

        private void OnDestroy()
        {
            OnHyperDestroy();
        }
    }
}
