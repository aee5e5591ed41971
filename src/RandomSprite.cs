/*
 * Assigns a random sprite from the array to the required SpriteRenderer at Start.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RandomSprite : MonoBehaviour
{
    public Sprite[] sprites;

    private void Start()
    {
        // Integer Random.Range excludes the maximum; an empty array makes the next indexing throw.
        int randomIndex = Random.Range(0, sprites.Length);
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprites[randomIndex];
    }
}
