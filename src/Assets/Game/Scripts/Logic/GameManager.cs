/*
 * Runs the level loop around the slime game. On Start it restores saved progression and the static
 * score, subscribes to level, score, miss and continue events, and announces the current level.
 * Finishing a level advances and saves progression, may celebrate a newly unlocked boss and
 * schedule an interstitial, then reloads the scene after a delay. A miss either offers one
 * continue, when a rewarded video is available, or shows game over, and in both cases rolls the
 * saved level back to the start of its block of five.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Core.HyperEngine.Scripts.Meta;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Data;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public static class ScoreLogic
    {
        /// <summary>
        /// Faster hits score more: an interval of 0.5 gives floor(10 / 0.5) = 20, and an interval
        /// of 3 gives 3.
        /// </summary>
        public static int GetScoreFromHit(float interval) => Mathf.FloorToInt(10.0f / interval);
        /// <summary>
        /// Linear level bonus; for example, level 3 gives 12.
        /// </summary>
        public static int GetScoreFromLevelUp(int level) => 4 * level;
    }

    public class GameManager : HyperGame<FishGameData, FishGameConfig>
    {
        public static event Action<int> StartLevel;
        public static event Action DebugLevel;
        public static event Action Continued;

        public float InterstitialDelay = 1.5f;
        public float NextLevelDelay = 1f;

        /// <summary>
        /// Snapshot of the level at scene start, taken before any completion in this scene changes
        /// Progression.Level.
        /// </summary>
        public static int SavedLevel;

        [SerializeField]
        private GameOverScreen _gameOverScreen;
        [SerializeField]
        private ContinueScreen _continueScreen;
        [SerializeField]
        private ScoreDisplay _scoreDisplay;

        [SerializeField]
        private GameObject[] _bossCelebration;

        /// <summary>
        /// Static, so it outlives each scene reload; Start feeds it back into the score system and
        /// GameOver resets it to 0.
        /// </summary>
        public static int Score = 0;

        void Start()
        {
            SavedLevel = Progression.Level;
            SetScore(Score);
            LevelManager.instance.Init(Progression.SavedLevels);

            // These events are static, so each subscription is removed in OnHyperDestroy;
            // otherwise handlers of destroyed managers would still run after a reload.
            LevelManager.LevelCompleted += OnLevelCompleted;
            LevelManager.ScoreAdded += AddScore;
            LevelManager.LevelSetGenerated += OnLevelSetGenerated;

            SlimeShotController.Miss += EndGame;
            ContinueScreen.Continue += OnContinue;

            StartLevel.SafeInvoke(Progression.Level);
        }

        /// <summary>
        /// Saving the generated set lets a reload reuse the same layouts; a boss unlock clears it
        /// to null.
        /// </summary>
        private void OnLevelSetGenerated(List<LevelSave> levelSet)
        {
            Progression.SavedLevels = levelSet;
            PlayerProgression.SavePlayerProgress(Progression);
        }

        public void DebugLevelUp()
        {
            Progression.Level++;
            DebugLevel.SafeInvoke();
            StartNewLevel();
        }

        public void DebugLevelDown()
        {
            Progression.Level--;
            DebugLevel.SafeInvoke();
            StartNewLevel();
        }

        public void AddScore(int amount)
        {
            IncreaseScore(amount);
        }

        /// <summary>
        /// Total wait before reload is 0.4 s plus NextLevelDelay, plus 1.5 s of celebration when a
        /// boss is new; with the defaults that is 1.4 s or 2.9 s.
        /// </summary>
        IEnumerator DelayedNewLevel(bool CelebrateBoss = false) {
            yield return new WaitForSeconds(0.4f);

            if (CelebrateBoss) {
                foreach (var u in _bossCelebration)
                    u.SetActive(true);
                yield return new WaitForSeconds(1.5f);
            }

            yield return new WaitForSeconds(NextLevelDelay);
            StartNewLevel();
        }

        private void StartNewLevel()
        {
            SharedUi.instance.ReloadGameScene(true);
        }

        private void OnLevelCompleted(int level, int unlockedBoss)
        {
            // Only the current level may advance progression: with Progression.Level 5, a report
            // for level 4 returns here, while level 5 moves it to 6.
            if (level + 1 <= Progression.Level)
                return;

            var celebrateBoss = false;
            if (unlockedBoss != 0) {
                if (Progression.UnlockedBosses.Contains(unlockedBoss)) {
                    print("Already got this boss");
                }
                else {
                    print("New boss unlocked, lets celebrate");
                    Progression.UnlockedBosses.Add(unlockedBoss);
                    celebrateBoss = true;
                }

                // Any nonzero boss id drops the stored level set, whether the boss is new or not.
                Progression.SavedLevels = null;
                PlayerProgression.SavePlayerProgress(Progression);
            }

            // Ads start from level 2 and need the ad manager to exist.
            if (level >= 2 && IronSourceManager.instance != null) {
                StartCoroutine(DelayedInterstitial());
            }

            Progression.Level = level + 1;
            PlayerProgression.SavePlayerProgress(Progression);
            AnalyticsManager.SendLevelUpEvent(Progression.Level);
            StartCoroutine(DelayedNewLevel(celebrateBoss));
        }

        private IEnumerator DelayedInterstitial() {
            yield return new WaitForSeconds(InterstitialDelay);
            IronSourceManager.instance.ShowInterstitial();
        }

        protected override void OnHyperScoreChanged(int newScore) {
            base.OnHyperScoreChanged(newScore);
            _scoreDisplay.UpdateScore(newScore);
            Score = FinalScore;
        }

        private void EndGame()
        {
            print("ending game");
            Lobby.instance.UpdateLobbyButtons(false);
            StartCoroutine(DelayedEndGame());
        }

        private IEnumerator DelayedEndGame()
        {
            yield return new WaitForSecondsRealtime(0.3f);
            
            // Only one continue per run is offered; DidContinue is set on a successful continue
            // and cleared in GameOver.
            if (IronSourceManager.IsRVAvailable && !SharedUi.instance.DidContinue) {
                _continueScreen.Show(FinalScore);
            }
            else {
                GameOver();
            }  

            // Rolls back to the first level of the current block of five: level 7 gives 7 % 5 = 2,
            // so 7 - 1 = 6, and level 10 gives 0, treated as 5, so 10 - 4 = 6. This runs after the
            // continue screen is shown, before the player answers.
            var moddedLevel = Progression.Level % 5;
            if (moddedLevel == 0) {
                moddedLevel = 5;
            }
            Progression.Level -= moddedLevel - 1;
            PlayerProgression.SavePlayerProgress(Progression);
        }

        void Update()
        {
            // Pressing C runs the successful-continue path directly.
            if (Input.GetKeyDown(KeyCode.C))
            {
                OnContinue(true);
            }
        }

        public void OnContinue(bool success)
        {
            if (success) {
                _continueScreen.gameObject.SetActive(false);
                _gameOverScreen.gameObject.SetActive(false);
                SharedUi.instance.DidContinue = true;
                // Miss is detached while the level resumes and Continued listeners run, so a miss
                // raised during those calls does not end the game; adding it back afterwards
                // leaves one subscription.
                SlimeShotController.Miss -= EndGame;
                LevelManager.instance.OnContinue();
                Continued.SafeInvoke();
                SlimeShotController.Miss += EndGame;
            }
            else {
                GameOver();
            }
        }

        private void GameOver()
        {
            _continueScreen.gameObject.SetActive(false);
            _gameOverScreen.Show(FinalScore, Progression.HighScore);
            // No interstitial after a run that already used a continue.
            if (IronSourceManager.instance != null && !SharedUi.instance.DidContinue) {
                IronSourceManager.instance.ShowInterstitial();
            }
            
            SharedUi.instance.DidContinue = false;
            Score = 0;
        }

        protected override void OnHyperHighScoreRecord(int newHighScore)
        {
        }

        /// <summary>
        /// Removes every static subscription made in Start, plus the Miss handler that OnContinue
        /// adds back.
        /// </summary>
        protected override void OnHyperDestroy() {
            base.OnHyperDestroy();
            SlimeShotController.Miss -= EndGame;
            LevelManager.LevelCompleted -= OnLevelCompleted;
            LevelManager.ScoreAdded -= AddScore;
            LevelManager.LevelSetGenerated -= OnLevelSetGenerated;
            ContinueScreen.Continue -= OnContinue;
        }
    }
}
