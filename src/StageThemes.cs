/*
 * Tints the stage and background sprites from a repeating list of color sets, with each set
 * covering ten levels.
 */
using UnityEngine;
public class StageThemes : MonoBehaviour
{
    [SerializeField]
    SpriteRenderer _stage;
    [SerializeField]
    SpriteRenderer _background;

    void Start()
    {
    }

    void Update()
    {
    }

    private void OnLevelChanged(int level, int requirement)
    {
        // Levels 1 to 10 give 1, and level 25 gives 3. With three sets, 3 % 3 = 0 is mapped to set
        // 3, index 2; level 31 gives 4 % 3 = 1, index 0; level 0 picks the last set.
        int colorLevel = Mathf.CeilToInt(level / 10f);

        int setMod = colorLevel % colorSets.Length;
        if(setMod == 0)
        {
        	setMod = colorSets.Length;
        }

        _stage.color = colorSets[setMod - 1].StageColor;
        _background.color = colorSets[setMod - 1].BackColor;
    }

    private void OnDestroy()
    {
    }

    [System.Serializable]
    public class ColorSet
    {
        public Color StageColor;
        public Color BackColor;
    }
    public ColorSet[] colorSets;
}
