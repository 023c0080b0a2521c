/*
 * Adds attack and feeding to an insect: while flying and outside a wave it counts down a random
 * AttackAffinity interval, then switches to Attack; entering Feed bites the monkey and drains its
 * health over a random FeedTime through an iTween value tween, ending in Full. Overrides and demo
 * mode change these values, and InActivate stops further attacks and drain.
 */
using UnityEngine;
using System;

public class MosquitoBase : InsectBase
{
    public int HealthPercent = 15;
    public FloatRandomizedValue AttackAffinity = new FloatRandomizedValue(10,20);
    public FloatRandomizedValue FeedTime = new FloatRandomizedValue(3,10);
    public float RotationCorrectionFeed;
    public iTween.EaseType AttackAndLandingEase = iTween.EaseType.easeInOutCirc;
    public Vector2 StingOffsetAttack = new Vector2(0,0);
    public Vector2 StingOffsetFeed = new Vector2(0,0);

    /// <summary>
    /// Negative until the first eligible frame, which only starts the countdown, so no mosquito
    /// attacks at once.
    /// </summary>
    float nextAttack = -1;

    float attackDelta;

    float lastFeedValue;

    bool inActive;

	// Use this for initialization
	protected void Start () {
        base.Start();
	}

	// Update is called once per frame
	protected void Update () {
        if (PauseHelper.IsPaused) return;

        base.Update();
        CheckForAttack();
	}

    void CheckForAttack()
    {
        // No countdown in a wave, when not flying, once the monkey is dead or after InActivate.
        if (isInWave || State != InsectState.Flying || monkey.State == MonkeyState.Dead || inActive)
        {
            return;
        }

        //attack at the start
        if (nextAttack < 0)
        {
            RestartAttack();
            return;
        }

        attackDelta += Time.deltaTime;
        if (attackDelta > nextAttack)
        {
            Attack();
            RestartAttack();
        }
    }

    /// <summary>
    /// Demo mosquitoes refuse every state except Flying, so they never attack or feed.
    /// </summary>
    protected override void SetState(InsectState value)
    {
        if (isDemo)
        {
            if (value != InsectState.Flying)
            {
                return;
            }
        }

        base.SetState(value);
        if(value == InsectState.Feed)
        {
            Feed();
        }
    }

    public void Attack()
    {
        State = InsectState.Attack;
    }

    protected virtual void Feed()
    {
        monkey.Bite();

        lastFeedValue = 0;
        // The tween runs from 0 to HealthPercent; FeedOnUpdate subtracts only the step since the
        // last value, so the monkey loses HealthPercent in total, halved in kids mode.
        iTween.ValueTo(
            gameObject,
            iTween.Hash("from", 0f, "to", HealthPercent, "time", FeedTime.Random(), "onupdate", "FeedOnUpdate", "oncomplete", "FeedOnComplete", "easetype", iTween.EaseType.linear)
        );
    }

    void FeedOnUpdate(float value)
    {
        if (inActive) return;

		float kidsModeMultiplier = SceneReferences.Instance.Settings.isKidsMode ? 0.5f : 1.0f;
        float delta = value - lastFeedValue;
        lastFeedValue = value;
        monkey.Health -= (delta * kidsModeMultiplier);
        monkey.ShowAttackExplosion(this);
    }

    void FeedOnComplete()
    {
        State = InsectState.Full;
    }

    /// <summary>
    /// Ends an attack or feed at once by moving to Full; the flag also stops further drain and new
    /// countdowns.
    /// </summary>
    public void InActivate()
    {
        inActive = true;
        if (State == InsectState.Attack || State == InsectState.Feed)
        {
            State = InsectState.Full;
        }
    }

    /// <summary>
    /// Kids mode stretches the interval by 1.5, e.g. 10..20 becomes 15..30 seconds.
    /// </summary>
    public void RestartAttack()
    {
		float kidsModeMultiplier = SceneReferences.Instance.Settings.isKidsMode ? 1.5f : 1.0f;
        nextAttack = AttackAffinity.Random() * kidsModeMultiplier;
        attackDelta = 0;
    }

    public override void SetDemo()
    {
        base.SetDemo();
        // A float.MaxValue interval means the countdown never runs out.
        AttackAffinity = new FloatRandomizedValue(float.MaxValue,float.MaxValue);
    }
}
