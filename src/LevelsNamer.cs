/*
 * Editor context-menu action that renames each direct child in order as the prefix plus a 1-based
 * number, such as "Level 1".
 */
using UnityEngine;

public class LevelsNamer : MonoBehaviour
{
    public string Prefix = "Level";

    [ContextMenu("Name")]
    void NameChildLevels()
    {
        int levelsCount = 1;
        foreach (Transform level in transform)
        {
            level.name = string.Format("{0} {1}", Prefix, levelsCount);
            levelsCount++;
        }
    }
}
