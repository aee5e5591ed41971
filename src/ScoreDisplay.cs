/*
 * Writes a new score in grouped "N0" form and pops its text through HitScaler on each update.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI;
using Assets.Game.Scripts.UI;

public class ScoreDisplay : MonoBehaviour
{
    [SerializeField]
    private TextAdapter _scoreText;

    [SerializeField]
    private HitScaler _hitScaler;


    public void UpdateScore(int newScore)
    {
        _scoreText.text = newScore.ToString("N0");
        _hitScaler.Hit();
    }

}
