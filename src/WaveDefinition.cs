/*
 * Spawns a group of insects from scene prefabs, holds them in formation behind the wave's own fly
 * behaviour provider, and releases them after a randomized delay before destroying itself.
 * CreateWave runs from Start and may first resize the Mosquitos list to fit the PositionProvider's
 * slot count. Overrides given before spawning are queued and applied to each new insect; overrides
 * given later go straight to the live insects. Type and exit-time changes only take effect if made
 * before Start. WaveInStage and StageInLevel must be set before Start, because CreateWave and the
 * release coroutine read them at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WaveDefinition : MonoBehaviour, IPositionProvider
{
    public Vector2 Position { get; private set; }

    public bool NoRandomStartPosition
    {
        get { return false; }
    }

    public PositionProvider PositionProvider;
    public MosquitoInWave[] Mosquitos;
    public MosquitoOverride GlobalOverride = new MosquitoOverride();
    public FloatRandomizedValue FormationBreaksAfter = new FloatRandomizedValue(0.5f, 1f);
    public float ExitTimeMultiplier = 1f;
    public IntRandomizedValue RandomMosquitoCount = new IntRandomizedValue(0, 0);

    /// <summary>
    /// Index of the insect whose fly provider values are copied into the wave's provider; any
    /// out-of-range value, such as -1, skips the copy.
    /// </summary>
    public int ExternalFlyProviderIndex;
    private IFlyBehaviourProvider flyBehaviourProvider;
    private static int mosquitoCount = 0;
    private InsectBase[] insects;
    public WaveInStage WaveInStage { get; set; }
    public StageInLevel StageInLevel { get; set; }
    /// <summary>
    /// Overrides that arrive before any insect exists; CreateWave adds them to each insect after
    /// its own and the global override.
    /// </summary>
    private List<MosquitoOverride> externalOverrides;

    void Start()
    {
        CreateWave();
        if (flyBehaviourProvider != null)
            this.Position = flyBehaviourProvider.Position;
    }

    void Update()
    {
        // While paused, Position keeps its last value.
        if (PauseHelper.IsPaused) return;

        if (flyBehaviourProvider != null)
            Position = flyBehaviourProvider.Position;
    }

    /// <summary>
    /// Creates wave. Populate the array of created Mosquitoes
    /// </summary>
    /// <returns> Array of created Mosquitoes </returns>
    public InsectBase[] CreateWave()
    {
        if(this.PositionProvider != null)
        {
            bool hasRandomCount = !this.RandomMosquitoCount.IsEmpty();
            if(!this.RandomMosquitoCount.IsEmpty())
            {
                // A random count replaces the provider's own total, so the loops below use it as
                // the slot count.
                this.PositionProvider.SetTotalCount(this.RandomMosquitoCount.Random());
            }
            bool wantsMoreSlots = (this.PositionProvider.GetTotalCount() > this.Mosquitos.Length);
            bool duplicates = ((this.Mosquitos.Length > 0) && this.Mosquitos[0].DuplicateMosquitos);
            // Resizing needs the first entry to allow duplicates. For example, with 3 entries, a
            // total of 5 and no random count, the result is [M0, M1, M2, M0, M0].
            if (duplicates && (wantsMoreSlots || hasRandomCount))
            {
                MosquitoInWave[] resized = new MosquitoInWave[this.PositionProvider.GetTotalCount()];
                for(int i = 0; i < this.PositionProvider.GetTotalCount(); i++)
                {
                    if (!this.RandomMosquitoCount.IsEmpty())
                    {
                        // The int overload of Random.Range excludes its maximum, so every entry
                        // can be picked.
                        int randomIndex = UnityEngine.Random.Range(0, this.Mosquitos.Length);
                        resized[i] = this.Mosquitos[randomIndex];
                    }
                    else if (i < this.Mosquitos.Length)
                    {
                        resized[i] = this.Mosquitos[i];
                    }
                    else
                    {
                        resized[i] = this.Mosquitos[0];
                    }
                }
                // With exactly two entries, the second kind is moved to the last slot. For
                // example, a total of 4 turns [M0, M1, M0, M0] into [M0, M0, M0, M1].
                if (this.Mosquitos.Length == 2 && this.PositionProvider.GetTotalCount() > 2 && this.RandomMosquitoCount.IsEmpty())
                {
                    resized[1] = this.Mosquitos[0];
                    resized[resized.Length - 1] = this.Mosquitos[1];
                }
                // The loops and offsets below index this resized array.
                this.Mosquitos = resized;
            }
        }
        insects = new InsectBase[Mosquitos.Length];
        for (int i = 0; i < Mosquitos.Length; i++)
        {
            // The prefab is chosen by the numeric value of the entry's Type.
            InsectBase mosquito = ((GameObject)Instantiate(
                SceneReferences.Instance.Mosquitos[(int)Mosquitos[i].Type].gameObject)).GetComponent<InsectBase>();
            mosquito.transform.parent = SceneReferences.Instance.MosquitoContainer.transform;
            mosquito.name = Mosquitos[i].Type + " (#" + InsectBase.InsectId++ + ")";
            mosquito.InitFlyBehaviourProvider();
            // Overrides are added in a fixed order: the entry's own, then the wave's global one,
            // then any queued ones.
            mosquito.FlyBehaviourProvider.AddMosquitoOverride(Mosquitos[i].MosquitoOverride);
            mosquito.FlyBehaviourProvider.AddMosquitoOverride(GlobalOverride);
            if (externalOverrides != null)
                foreach (MosquitoOverride @override in externalOverrides)
                    mosquito.FlyBehaviourProvider.AddMosquitoOverride(@override);

            mosquito.ExitTime.Multiply(ExitTimeMultiplier);
            
            insects[i] = mosquito;
        }
        

        // This must run after the insects exist, because it may copy values from one of them.
        GetAndInitFlyBehaviourProvider();
        for (int i = 0; i < insects.Length; i++)
        {
            if (flyBehaviourProvider != null)
            {
                Vector2 offset = Mosquitos[i].Position;
                if (this.PositionProvider != null)
                {
                    // The position provider's slot offset replaces the entry's stored Position.
                    offset = this.PositionProvider.GetPosition(i);
                }
                // Without formation, or without a wave provider, insects are only activated and
                // never attached.
                if (WaveInStage.DoFormation)
                    insects[i].FlyBehaviourProvider.AttachToWave(flyBehaviourProvider, offset);
            }
            insects[i].gameObject.SetActive(true);
        }

        // The coroutine runs at once up to its first yield, so the release delay is worked out
        // here.
        StartCoroutine(ReleaseFromWave());

        return insects;
    }

    private void GetAndInitFlyBehaviourProvider()
    {
        // The provider is looked up on this same GameObject; if none is found it stays null and no
        // insect is attached.
        flyBehaviourProvider = (IFlyBehaviourProvider)gameObject.GetComponent(typeof(IFlyBehaviourProvider));

        if (flyBehaviourProvider == null)
        {
            DebugX.LogError("Wave must have attached Fly Behaviour Provider");
            return;
        }

        if (ExternalFlyProviderIndex >= 0 && ExternalFlyProviderIndex <= Mosquitos.Length - 1)
        {
            insects[ExternalFlyProviderIndex].FlyBehaviourProvider.CopyTo(flyBehaviourProvider);
            flyBehaviourProvider.ApplyWaveConstraints();
        }

        // The wave passes itself as the position provider, with NoRandomStartPosition false.
        flyBehaviourProvider.Init(this);
    }

    private IEnumerator ReleaseFromWave()
    {
        // The delay is a random value times the stage and wave multipliers. For example, a random
        // 0.8 with a stage multiplier of 0.5 and a wave multiplier of 0 gives 0.8 × 0.5 × 1 = 0.4
        // seconds.
        float seconds = FormationBreaksAfter.Random();
        seconds *= this.CalculateMultiplier(this.StageInLevel.FormationBreaksAfterMultiplier, this.WaveInStage.FormationBreaksAfterMultiplier);
        for(int i = 0; i < insects.Length; i++)
        {
            // Any DrunkMosquito in the wave cuts the delay to 0.01 seconds.
            if (insects[i] is DrunkMosquito)
            {
                seconds = 0.01f;
            }
        }

        var pw = new PausableWaitForSeconds(seconds, 0.1f);
        YieldInstruction yi = null;
        // Yields the helper's instructions until it returns null, which ends the wait.
        do
        {
            yi = pw.GetYieldInstruction();
            yield return yi;
        }
        while (yi != null);

        // Each insect is released and its reference cleared, then the wave object is destroyed.
        for (int i = 0; i < insects.Length; i++)
        {
            insects[i].FlyBehaviourProvider.ReleaseFromWave();
            insects[i].ReleasedFromWave();
            insects[i] = null;
        }

        Destroy(gameObject);
    }

    private float CalculateMultiplier(params float[] multipliers)
    {
        float result = 1f;
        foreach ( float m in multipliers)
        {
            // A zero counts as 1, so an unset multiplier leaves the product unchanged; for
            // example, (2, 0) gives 2.
            result *= (m == 0f ? 1f : m);
        }
        return result;
    }

    /// <summary>
    /// After CreateWave the override goes to every spawned insect; before it, the override is
    /// queued in externalOverrides.
    /// </summary>
    public void AddMosquitoOverride(MosquitoOverride @override)
    {
        if (insects != null)
        {
            foreach (InsectBase insect in insects)
            {
                insect.FlyBehaviourProvider.AddMosquitoOverride(@override);
            }
        }
        else
        {
            if(this.externalOverrides == null)
            {
                this.externalOverrides = new List<MosquitoOverride>();
            }
            this.externalOverrides.Add(@override);
        }
    }

    /// <summary>
    /// Each entry takes the first override whose Overridable matches its Type. This changes the
    /// shared entries in place and only affects spawning if called before CreateWave.
    /// </summary>
    public void OverrideMosquitoTypes(MosquitoTypeOverride[] mosquitoTypeOverrides)
    {
        foreach(MosquitoInWave mosquito in Mosquitos)
        {
            MosquitoTypeOverride @override = mosquitoTypeOverrides.FirstOrDefault(o => o.Overridable == mosquito.Type);
            if(@override != null)
            {
                mosquito.Type = @override.Override;
            }
        }
    }

    /// <summary>
    /// Zeros on either side count as 1, so multipliers combine by product; for example, 0 then 2
    /// gives 2, then 1.5 gives 3.
    /// </summary>
    public void AddExitTimeMultiplier(float exitTimeMultiplier)
    {
        if (this.ExitTimeMultiplier == 0f) this.ExitTimeMultiplier = 1f;
        if (exitTimeMultiplier == 0f) exitTimeMultiplier = 1f;
        this.ExitTimeMultiplier *= exitTimeMultiplier;
    }
}
/// <summary>
/// Serializable per-stage settings for one wave; DoFormation decides whether insects attach to the
/// formation, and FormationBreaksAfterMultiplier scales the release delay.
/// </summary>
[System.Serializable]
public class WaveInStage
{
    public string Description;
    public WaveDefinition Wave;
    public int RepeatCount = 1;
    public bool NextWaveInstantlyIfAllAreSplat = true;
    public bool NextWaveOnlyIfAllAreSplat;
    public FloatRandomizedValue NextWaveInterval = new FloatRandomizedValue(3f, 4f);
    public FloatRandomizedValue NextWaveIntervalAfterLast = new FloatRandomizedValue(3f, 4f);
    public float FormationBreaksAfterMultiplier = 1f;
    public MosquitoOverride MosquitoOverride = new MosquitoOverride();
    public MosquitoTypeOverride[] MosquitoTypeOverrides;
    public IntRandomizedValue RandomMosquitoCountOverride = new IntRandomizedValue(0, 0);
    public bool DoFormation = true;
}
