/*
 * Serializable per-level settings for one stage: type substitutions, overrides and multipliers;
 * RepeatCountOverride defaults to -1.
 */
using UnityEngine;
using System;

[Serializable]
public class StageInLevel
{
    public StageDefinition StageDefinition;

    public MosquitoTypeOverride[] MosquitoTypeOverrides;

    public NextWaveInstantlyIfAllAreSplatEnum NextWaveInstantlyIfAllAreSplat;

    public int RepeatCountOverride = -1;

    public MosquitoOverride MosquitoOverride = new MosquitoOverride();

    public float SurvivalTimeMultiplier = 1;

    public string Description = string.Empty;

    public float FormationBreaksAfterMultiplier = 1;
}
