/*
 * Moves an insect by returning its next position each time Position is read: the getter chooses
 * between following a wave leader, a random start just outside the play area, an iTween-driven
 * attack dive, standing still while feeding or dead, and free flight that steers toward a random
 * aim point and bounces inside the area. Init must run first, because it fixes the area bounds and
 * the provider whose Position is the current location. The speed field is shared by all steps:
 * FixDirection turns it, LimitSpeed scales it, the bounce code flips it, and sprite flip and tilt
 * are derived from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class DefaultFlyBehaviourProvider : MonoBehaviour, IFlyBehaviourProvider {

    protected IPositionProvider positionProvider;

    private InsectBase insect;

    /// <summary>
    /// Area bounds from MetricProvider.GamePlaySize; every check treats the area as -maxX..maxX and
    /// -maxY..maxY around the origin.
    /// </summary>
    int maxX;
    int maxY;

    Vector2 speed;

    /// <summary>
    /// Seconds until the aim point is re-picked, counted by lastChangeDelta; 1 s after Init or
    /// AttachToWave, 2 s after each change.
    /// </summary>
    float nextChange;
    /// <summary>
    /// True until the first free-flight read, which returns a start position instead of moving.
    /// </summary>
    bool isFirstCall;
    float lastChangeDelta;

    /// <summary>
    /// While leader is set, Position copies the leader's position plus offset and the leader's
    /// speed.
    /// </summary>
    IFlyBehaviourProvider leader;
    Vector2 offset;

    float currentRotation;

    public IntRandomizedValue SpeedRange = new IntRandomizedValue(50,500);
    public IntRandomizedValue DeltaSpeed = new IntRandomizedValue(20,100);
    public IntRandomizedValue ChangeInterval = new IntRandomizedValue(5000,10000);

    FloatRandomizedValue AimAtBoundsPercent = new FloatRandomizedValue(0,1);
    FloatRandomizedValue AnglePercent = new FloatRandomizedValue(-Mathf.PI,Mathf.PI);

    /// <summary>
    /// Scaled by the sprite width and added to StingOffsetFeed.x to pick where beside the target
    /// the dive ends.
    /// </summary>
    FloatRandomizedValue AttackXOffset = new FloatRandomizedValue(-0.25f, -1.5f);

    /// <summary>
    /// Margin inside the bounds where bouncing starts; it also shrinks the area aim points are
    /// picked from.
    /// </summary>
    public Vector2 FlyAreaBorder = new Vector2(75, 75); 

    public float TiltFactor = 20;
    Vector2 AimAt = new Vector2(0,0);

    IList<MosquitoOverride> overrides;

    /// <summary>
    /// positionProvider may also be an InsectBase; if not, insect stays null and the attack, feed,
    /// exit, flip and tilt steps are skipped.
    /// </summary>
    public void Init(IPositionProvider positionProvider)
    {
        overrides = new List<MosquitoOverride>();

        maxX = (int)MetricProvider.GamePlaySize.x;
        maxY = (int)MetricProvider.GamePlaySize.y;

        this.positionProvider = positionProvider;
        this.insect = positionProvider as InsectBase;

        GetRandomAimAt();
        nextChange = 1f;
        lastChangeDelta = 0f;
        isFirstCall = true;
    }

    public void AttachToWave(IFlyBehaviourProvider leader, Vector2 offset)
    {
        nextChange = 1f;
        this.leader = leader;
        this.offset = offset;
    }

    /// <summary>
    /// Clearing isFirstCall stops a released follower from jumping to an off-screen start on its
    /// next read.
    /// </summary>
    public void ReleaseFromWave()
    {
        leader = null;
        isFirstCall = false;
    }

    MosquitoOverride @override = new MosquitoOverride();
    /// <summary>
    /// Disabled overrides are ignored; each enabled call multiplies the current ranges again, so
    /// two calls with SpeedMultiplier 2 compound. RestartAttack follows the AttackAffinity change
    /// so the next countdown uses the new range, and HealthPercent is truncated, e.g. 15 × 1.5 =
    /// 22.5 becomes 22.
    /// </summary>
    public void AddMosquitoOverride(MosquitoOverride @override)
    {
        if (!@override.Enabled) return;

        overrides.Add(@override);

        SpeedRange.Multiply(@override.SpeedMultiplier);
        DeltaSpeed.Multiply(@override.SpeedMultiplier);

        var mosquito = insect as MosquitoBase;
        if (mosquito == null) return;

        mosquito.AttackAffinity.Multiply(@override.AttackAffinityMultiplier);
        mosquito.RestartAttack();
        mosquito.FeedTime.Multiply(@override.FeedTimeMultiplier);
        mosquito.HealthPercent = (int)(mosquito.HealthPercent * @override.HealthPercentMultiplier);
    }

    /// <summary>
    /// Narrows each range to 80–100% of its maximum, e.g. SpeedRange 50..500 becomes 400..500, so
    /// wave members move at similar speeds.
    /// </summary>
    public void ApplyWaveConstraints()
    {
        SpeedRange.MinimumValue = (int)(SpeedRange.MaximumValue * 0.8f);
        DeltaSpeed.MinimumValue = (int)(DeltaSpeed.MaximumValue  * 0.8f);
        ChangeInterval.MinimumValue = (int)(ChangeInterval.MaximumValue * 0.8f);
    }

    public bool IsFreezed { get; set; }

    /// <summary>
    /// Works only when the target is a DefaultFlyBehaviourProvider or subclass; new randomized
    /// values are built from this provider's minimum and maximum.
    /// </summary>
    public void CopyTo(IFlyBehaviourProvider unknownFlyBehaviourProvider)
    {
        var flyBehaviourProvider = unknownFlyBehaviourProvider as DefaultFlyBehaviourProvider;
        if (flyBehaviourProvider == null)
        {
            DebugX.LogError("Copy to {0} is not implemented by DefaultBehaviourProvider");
            return;
        }

        // The randomized values are copied, so a later Multiply or constraint on one provider
        // leaves the other as it is.
        flyBehaviourProvider.SpeedRange = new IntRandomizedValue(SpeedRange.MinimumValue, SpeedRange.MaximumValue);
        flyBehaviourProvider.DeltaSpeed = new IntRandomizedValue(DeltaSpeed.MinimumValue, DeltaSpeed.MaximumValue);
        flyBehaviourProvider.ChangeInterval = new IntRandomizedValue(ChangeInterval.MinimumValue, ChangeInterval.MaximumValue);
        flyBehaviourProvider.FlyAreaBorder = this.FlyAreaBorder;
        flyBehaviourProvider.TiltFactor = this.TiltFactor;
    }

    public virtual Vector2 Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }

    /// <summary>
    /// The getter has side effects: it changes speed, the aim point and the timers, can start an
    /// attack and can dispose the insect, so reading it twice in a frame advances its timers twice.
    /// </summary>
    public virtual Vector2 Position
    {
        get
        {
            // A frozen provider reports the current position unchanged and keeps its speed.
            if (IsFreezed)
            {
                return positionProvider.Position;
            }

            Vector2 position;
            // Wave followers keep a fixed offset from where the wave last put the leader and copy its
            // speed; only the wave reads the leader's Position, so it steps once a frame.
            if (leader != null)
            {
                // The cast requires the leader to be a DefaultFlyBehaviourProvider; any other
                // IFlyBehaviourProvider throws InvalidCastException here.
                position = ((DefaultFlyBehaviourProvider)leader).positionProvider.Position + offset;
                speed = leader.Speed;

                UpdateFlipHorizontal();
                UpdateTilt();
                return position;
            }

            if (isFirstCall)
            {
                speed = SpeedRange.RandomVector2WithRandomSigns();
                isFirstCall = false;
                // The first speed is still picked above, so a provider that keeps its start
                // position flies off with it.
                if (positionProvider.NoRandomStartPosition)
                {
                    return positionProvider.Position;
                }

                // Both bounds are ints, so Random.Range returns 0..3 and the default branch is
                // never taken; each side places the insect 100–200 units beyond one edge and at
                // least 50 inside the other axis, e.g. maxX 480 gives left x in -680..-580.
                float x = 0, y = 0, sideId = Random.Range(0, 4);

                switch ((int)sideId)
                {
                    case 0:
                        //left
                        x = Random.Range(-maxX - 200, -maxX - 100);
                        y = Random.Range(-maxY + 50, maxY - 50);
                        break;
                    case 1:
                        //right

                        x = Random.Range(maxX + 100, maxX + 200);
                        y = Random.Range(-maxY + 50, maxY - 50);
                        break;
                    case 2:
                        //up

                        x = Random.Range(-maxX + 50, maxX - 50);
                        y = Random.Range(-maxY - 200, -maxY - 100);
                        break;
                    case 3:
                        //down
                        x = Random.Range(-maxX + 50, maxX - 50);
                        y = Random.Range(maxY + 100, maxY + 200);
                        break;
                    default: break;
                }
                return new Vector2(x, y);
            }

            // The first read in Attack state starts the dive; later reads return attackPosition as
            // AttackOnUpdate moves it.
            if (insect != null && insect.State == InsectState.Attack)
            {
                if (!isAttacking)
                {
                    Attack();
                }
                return attackPosition;
            }

            //while feeding this prevents the mosquito from moving
            if (insect != null)
            {
                // Feeding or dead insects stop and stay pinned to their sprite position.
                if (insect.State == InsectState.Feed || insect.LifeCount <= 0)
                {
                    speed = Vector2.zero;
                    return insect.Sprite.position;
                }
            }

            // Order matters: bounce or exit first, then FixDirection turns the heading and sets
            // the magnitude to 1000, then LimitSpeed brings it back into range. With SpeedRange
            // 50..500 the cap is 500·√2 ≈ 707, or about 530 in kids mode.
            CheckAndBounceOrExit();
            FixDirection();

            lastChangeDelta += Time.deltaTime;
            if (lastChangeDelta > nextChange)
            {
                nextChange = 2f;
                lastChangeDelta = 0f;
                GetRandomAimAt();
            }

            LimitSpeed();

            Vector2 delta = Time.deltaTime * speed;

            position = positionProvider.Position + delta;
            UpdateFlipHorizontal();
            UpdateTilt();
            return position;
        }
    }

    /// <summary>
    /// Each axis gets a random fraction with random sign of the bound minus the border, e.g. maxX
    /// 480 and border 75 give x in -405..405.
    /// </summary>
    public void GetRandomAimAt()
    {
        AimAt.x = AimAtBoundsPercent.RandomWithRandomSign() * (maxX - FlyAreaBorder.x);
        AimAt.y = AimAtBoundsPercent.RandomWithRandomSign() * (maxY - FlyAreaBorder.y);
    }

    /// <summary>
    /// Exit candidates keep their speed so nothing turns them back inward.
    /// </summary>
    void FixDirection()
    {
        if (insect != null && insect.ExitCandidate)
        {
            return;
        }

        float currentX = AimAt.x - positionProvider.Position.x;
        float currentY = AimAt.y - positionProvider.Position.y;

        var len = Mathf.Sqrt(currentX * currentX + currentY * currentY);
        // Re-aims once within 10% of the larger bound, e.g. 48 units when maxX is 480.
        if (len < Mathf.Max(maxX,maxY) * 0.1f)
        {
            GetRandomAimAt();
        }

        float startAngle;
        if (Mathf.Abs(speed.x) < float.Epsilon && Mathf.Abs(speed.y) < float.Epsilon)
        {
            startAngle = AnglePercent.Random();
        }
        else
        {
            startAngle = Mathf.Atan2(speed.y, speed.x);
        }

        float angle = Mathf.Atan2(currentY,currentX);

        // Wrapping keeps the turn in -π..π, so the insect turns the short way round.
        float diff = angle - startAngle;
        if (diff > Mathf.PI)
        {
            diff -= 2 * Mathf.PI;
        }
        else if (diff < -Mathf.PI)
        {
            diff += 2 * Mathf.PI;
        }
        var angularDiff = diff / Mathf.PI;

        // The turn rate is proportional to the remaining angle, up to 5 rad/s when the aim is
        // directly behind; a target 90° off turns at 2.5 rad/s.
        startAngle += Time.deltaTime * angularDiff * 5;

        speed.x = Mathf.Cos(startAngle) * 1000f;
        speed.y = Mathf.Sin(startAngle) * 1000f;

    }

    /// <summary>
    /// Below 10 units of horizontal speed the facing is left as it is, except during a dive; moving
    /// right sets flipHorizontal, moving left clears it.
    /// </summary>
    protected virtual void  UpdateFlipHorizontal()
    {
        if (insect == null)
        {
            return;    
        }

        if (Mathf.Abs(speed.x) < 10 && !isAttacking)
        {
            return;
        }

        if (speed.x > 0)
        {
            if (!insect.Sprite.flipHorizontal)
            {
                insect.Sprite.flipHorizontal = true;
            }
        }
        else
        {
            if (insect.Sprite.flipHorizontal)
            {
                insect.Sprite.flipHorizontal = false;
            }
        }
    }
    
    /// <summary>
    /// Rotation is -speed.x / 40 clamped to ±35, e.g. speed.x 707 gives about -17.7 and 2000 gives
    /// -35.
    /// </summary>
    void UpdateTilt() 
    {
        if (insect == null)
        {
            return;
        }

        currentRotation = Mathf.Clamp(-speed.x / 40,-35,35);

        insect.Sprite.rotation = currentRotation;
    }

    protected virtual void LimitSpeed()
    {
        // The range limits are compared against the speed magnitude scaled by √2.
        var diagonalMultiplier = Mathf.Sqrt(2);

        var magnitude = Mathf.Sqrt(speed.x * speed.x + speed.y * speed.y);
        // A zero speed is replaced by a unit vector along x so the division below stays defined.
        if (magnitude <= float.Epsilon)
        {
            speed.x = 1;
            speed.y = 0;
            magnitude = 1;
        }

        if (magnitude < SpeedRange.MinimumValue * diagonalMultiplier)
        {
            speed /= magnitude;
            speed *= SpeedRange.MinimumValue * diagonalMultiplier;
        }

        if (magnitude > SpeedRange.MaximumValue * diagonalMultiplier)
        {
            speed /= magnitude;
            speed *= SpeedRange.MaximumValue * diagonalMultiplier;
        }

		bool isKidsMode = SceneReferences.Instance != null && SceneReferences.Instance.Settings != null && SceneReferences.Instance.Settings.isKidsMode;
		float kidsModeMultiplier = isKidsMode ? 0.75f : 1.0f;

		// Kids mode scales after clamping, so the final speed can fall below the range minimum.
		speed *= kidsModeMultiplier;
    }

    /// <summary>
    /// Exit candidates moving back inward inside the border are turned outward at a third of their
    /// speed and disposed once 200 units past a bound; other insects have the outward component
    /// mirrored at the border.
    /// </summary>
    protected virtual void CheckAndBounceOrExit()
    {
        if (insect != null && insect.ExitCandidate)
        {
			if(positionProvider.Position.x >= maxX - FlyAreaBorder.x && speed.x < 0 || positionProvider.Position.x < -maxX + FlyAreaBorder.x && speed.x > 0)
			{
				speed.x = -speed.x / 3;
			}
			if(positionProvider.Position.y >= maxY - FlyAreaBorder.y && speed.y < 0 || positionProvider.Position.y < -maxY + FlyAreaBorder.y && speed.y > 0)
			{
				speed.y = -speed.y / 3;
			}

            if (Mathf.Abs(positionProvider.Position.x) >= maxX + 200 ||
                    Mathf.Abs(positionProvider.Position.y) >= maxY + 200)
            {
                insect.Dispose();
            }
            return;
        }

        if(positionProvider.Position.x >= maxX - FlyAreaBorder.x && speed.x > 0 || positionProvider.Position.x < -maxX + FlyAreaBorder.x && speed.x < 0)
		{
			speed.x = -speed.x;
		}
		
		if(positionProvider.Position.y >= maxY - FlyAreaBorder.y && speed.y > 0 || positionProvider.Position.y < -maxY + FlyAreaBorder.y && speed.y < 0)
		{
			speed.y = -speed.y;
		}
    }

    void DumpParameters()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("Parameters for Fly Provider of {0}\n", gameObject.name);
        builder.AppendFormat("MinSpeed: {0}\n", SpeedRange.MinimumValue);
        builder.AppendFormat("MaxSpeed: {0}\n", SpeedRange.MaximumValue);
        builder.AppendFormat("MinDeltaSpeed: {0}\n", DeltaSpeed.MinimumValue);
        builder.AppendFormat("MaxDeltaSpeed: {0}\n", DeltaSpeed.MaximumValue);
        builder.AppendFormat("MinChangeInterval: {0}\n", ChangeInterval.MinimumValue);
        builder.AppendFormat("MaxChangeInterval: {0}\n", ChangeInterval.MaximumValue);
    }

    void Attack()
    {
        var target = SceneReferences.Instance.Monkey.GetComponent<Monkey>().GetRandomMonkeyHit();

        Attack(target);
    }

    /// <summary>
    /// Wave followers never dive; the cast throws if the insect is not a MosquitoBase. When the
    /// mosquito is right of the target the offset is mirrored and feedFlip set. Duration is
    /// distance / max(maxX, maxY) × 1.5, e.g. 480 units with maxX 480 takes 1.5 s.
    /// </summary>
    void Attack(Vector2 target)
    {
        if (leader != null) return;

        MosquitoBase mosquito = (MosquitoBase)insect;
        float sideWidth = mosquito.StingOffsetFeed.x + AttackXOffset.Random();
        float sideHeight = mosquito.StingOffsetFeed.y;

        Vector2 offset = new Vector2(insect.Sprite.size.x * sideWidth, insect.Sprite.size.y * sideHeight);
        feedFlip = false;
        if (mosquito.Sprite.position.x > target.x)
        {
            offset.x = -offset.x;
            feedFlip = true;
        }

        target += offset;

        float dx = insect.Sprite.position.x - target.x;
        float dy = insect.Sprite.position.y - target.y;

        var maxSize = Mathf.Max(maxX, maxY);
        var time = Mathf.Sqrt(dx * dx + dy * dy) / maxSize * 1.5f;

        isAttacking = true;
        attackPosition = insect.Sprite.position;
        lastAttackPosition = insect.Sprite.position;
        // Separate X and Y tweens share the time and ease, so both axes arrive together; iTween
        // sends their callbacks by name to the insect's GameObject.
        iTween.ValueTo(
            insect.gameObject,
            iTween.Hash("from", insect.Sprite.position.x, "to", target.x, "time", time, "onupdate", "AttackOnUpdatePX", "oncomplete", "AttackOnCompleteP", "easetype", mosquito.AttackAndLandingEase)
        );

        iTween.ValueTo(
            insect.gameObject,
            iTween.Hash("from", insect.Sprite.position.y, "to", target.y, "time", time, "onupdate", "AttackOnUpdatePY", "oncomplete", "AttackOnCompleteP", "easetype", mosquito.AttackAndLandingEase)
        );
    }

    /// <summary>
    /// The X update records the previous point, so the Y update can derive speed as the
    /// displacement per frame; flip and tilt then follow the dive.
    /// </summary>
    public void AttackOnUpdate(float value,object context)
    {
        if ((string)context == "X") 
        {
            lastAttackPosition = attackPosition;
            attackPosition.x = value;

            UpdateFlipHorizontal();
        }
        if ((string)context == "Y")
        {
            attackPosition.y = value;

            speed = (attackPosition - lastAttackPosition) / Time.deltaTime;
            UpdateFlipHorizontal();
        }
    }

    /// <summary>
    /// Facing is set opposite to feedFlip so the feeding mosquito turns toward the target.
    /// </summary>
    public void AttackOnComplete()
    {
        isAttacking = false;
        insect.State = InsectState.Feed;
        speed = new Vector2(0,0);
        insect.Sprite.flipHorizontal = !feedFlip;
    }

    bool isAttacking;
    Vector2 attackPosition;
    Vector2 lastAttackPosition;
    bool feedFlip;

    /// <summary>
    /// Only clears the flag; the next read in Attack state starts a fresh dive.
    /// </summary>
    public void CancelAttack()
    {
        isAttacking = false;
    }
}
