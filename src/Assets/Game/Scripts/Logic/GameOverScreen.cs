/*
 * Game-over panel that writes the score and high score, then activates itself; its two button
 * handlers reload the game scene or load sub-scene 0 through SharedUi.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public class GameOverScreen : MonoBehaviour
    {
        [SerializeField]
        private Assets.Scripts.UI.TextAdapter _scoreText;
        [SerializeField]
        private Assets.Scripts.UI.TextAdapter _highScoreText;
        public void Show(int score, int highScore)
        {
            // "N0" groups digits with no decimals under the current culture, so 12345 shows as
            // 12,345 in English cultures.
            _scoreText.text = score.ToString("N0");
            _highScoreText.text = highScore.ToString("N0");
            gameObject.SetActive(true);
        }

        public void OnClickedPlayAgain()
        {
            MonoSingleton<SharedUi>.instance.ReloadGameScene(false);
        }

        public void OnClickedBackToLobby()
        {
            MonoSingleton<SharedUi>.instance.LoadSubScene(0);
        }

    }
}
