/*
 * Serializable settings for one level: wheel speed list or curve and timing, slime setup index,
 * ammo count and pre-colored barrel side count.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelData
{
    public float[] Speeds;
    public int SlimeIndex = 0;
    public AnimationCurve SpeedCurve;
    public float TimeBetweenSpeedChange;
    public float SpeedTransitionDuration = 1;
    public float SpeedMultiplier = 1;
    public int Ammo = 7;
    public int BarrelSides = 7;
}
