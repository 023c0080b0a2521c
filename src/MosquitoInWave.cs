/*
 * Serializable wave data: each mosquito entry holds a type, position and per-mosquito override;
 * MosquitoOverride multipliers default to 1, and a disabled override is ignored when applied.
 */
using UnityEngine;
using System;

[Serializable]
public class MosquitoInWave 
{
    public MosquitoType Type;
    public Vector2 Position;

    public MosquitoOverride MosquitoOverride = new MosquitoOverride();

    public bool DuplicateMosquitos = true;
}

[Serializable]
public class MosquitoOverride
{
    public bool Enabled = false;
    public float AttackAffinityMultiplier = 1;
    public float FeedTimeMultiplier = 1;
    public float SpeedMultiplier = 1;
    public float ExitTimeMultiplier = 1;
    public float HealthPercentMultiplier = 1;
}

[Serializable]
public class MosquitoTypeOverride
{
    public MosquitoType Overridable;
    public MosquitoType Override;
}
