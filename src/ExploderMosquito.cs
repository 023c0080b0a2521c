/*
 * A mosquito whose slap also slaps every other insect under the mosquito container that is not
 * splatted, not disposed and not friendly, if its sprite lies within ExplosionEffectiveRadius.
 * Each nearby insect is slapped at once or after a random, pause-aware delay. Feeding damages the
 * monkey, by half in kids mode, and then ends in the same Slap.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class ExploderMosquito : MosquitoBase
{
	int sqrRadius;

	public int ExplosionEffectiveRadius = 400;	
	public FloatRandomizedValue ExplodedDelay = new FloatRandomizedValue(0.0f, 0.25f);

	protected void Start()
	{
		base.Start();
		// Squared once so Slap can compare squared distances without a square root; a radius of
		// 400 gives 160000.
		sqrRadius = ExplosionEffectiveRadius * ExplosionEffectiveRadius;
		splatRotation = 0.0f;
	}

	protected void Update()
	{
		if (PauseHelper.IsPaused)
			return;

		base.Update();
	}

	protected override void Feed()
	{
		monkey.Bite();
		float kidsModeMultiplier = SceneReferences.Instance.Settings.isKidsMode ? 0.5f : 1.0f;
		monkey.Health -= HealthPercent * kidsModeMultiplier;
		Slap();
	}

	public override void Slap()
	{
		if (isDemo) return;
		
		var insects = SceneReferences.Instance.MosquitoContainer.transform.Cast<Transform>().ToArray();
		foreach (var i in insects)
		{
			var insectBase = i.GetComponent<InsectBase>();
			if (insectBase == null || insectBase == this)
				continue;

			if (insectBase.State == InsectState.Splat || insectBase.IsDisposed || insectBase is FriendlyBase)
				continue;

			var sqrDistance = Vector2.SqrMagnitude(Sprite.position - insectBase.Sprite.position);
			if (sqrDistance < sqrRadius)
			{
				float delay = ExplodedDelay.Random();
				// A roll of zero or below slaps at once; any other roll defers the slap to a
				// coroutine.
				if (delay <= 0.0f)
				{
					insectBase.Slap();
				}
				else
				{
					StartCoroutine(DelayedSplat(delay, insectBase));
				}	
			}
		}

		base.Slap();
	}

	IEnumerator DelayedSplat(float delay, InsectBase insect)
	{
		// Keeps yielding what PausableWaitForSeconds returns until it returns null, then slaps.
		// InsectBase.Slap returns early for an insect that was splatted in the meantime.
		PausableWaitForSeconds pw = new PausableWaitForSeconds(delay);
		YieldInstruction yi;
		do
		{
			yi = pw.GetYieldInstruction();		
			yield return yi;
		}
		while (yi != null);
		insect.Slap();
	}
}
