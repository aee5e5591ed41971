/*
 * Scene component holding one level's data and a difficulty rating from 0 to 5.
 */
using System;
using UnityEngine;

public class Level : MonoBehaviour
{
    [Range(0, 5)]
    public int Difficulty = 1;

    public LevelData levelData;
}
