/*
 * Tints the attached text once at Start with the color SlimeBallController's instance reports.
 */
using Assets.Game.Scripts.Gameplay;
using Assets.Scripts.UI;
using UnityEngine;

[RequireComponent(typeof(TextAdapter))]
public class TextSlimeColor : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        GetComponent<TextAdapter>().color = SlimeBallController.instance.GetSlimeColor();
    }
}
