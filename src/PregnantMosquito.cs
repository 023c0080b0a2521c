/*
 * A mosquito that, on being splatted, spawns BabyCount baby mosquitoes evenly spaced on a circle
 * of random radius around itself, each starting with the parent's current speed.
 */
using UnityEngine;
using System;

public class PregnantMosquito : MosquitoBase
{
    public IntRandomizedValue BabyCount = new IntRandomizedValue(3,3);
    public IntRandomizedValue BabyExplosionRadius = new IntRandomizedValue(250,250);

	// Use this for initialization
	protected void Start () {
        base.Start();
	}

	// Update is called once per frame
	protected void Update () {
        if (PauseHelper.IsPaused) return;

        base.Update();
	}

    protected override void SetState(InsectState value)
    {
        if (isDemo)
        {
            if (value != InsectState.Flying)
            {
                return;
            }
        }

        // Babies are spawned before the base state change, while the sprite still sits at the
        // splat position.
        if (value == InsectState.Splat)
        {
            InstantiateBabies();
        }

        base.SetState(value);
    }

    void InstantiateBabies()
    {
        int count = BabyCount.Random();
        Vector2[] startingPositions = GetCirclePositions(Sprite.position, BabyExplosionRadius.Random(), count);
        for (int i = 0; i < count;i++)
        {
            var baby = ((GameObject)GameObject.Instantiate(SceneReferences.Instance.Mosquitos[(int)MosquitoType.Baby].gameObject)).GetComponent<InsectBase>();
            baby.spriteInit();

            baby.transform.parent = SceneReferences.Instance.MosquitoContainer.transform;

            baby.name = MosquitoType.Baby + "(#" + InsectBase.InsectId++ + ")";
            baby.InitFlyBehaviourProvider();
            baby.FlyBehaviourProvider.Speed = FlyBehaviourProvider.Speed;
            baby.Sprite.position = startingPositions[i];
            baby.gameObject.active = true;
        }
    }

    /// <summary>
    /// Points start straight along +y (sin 0, cos 0) and step by 2π / count, e.g. 3 points at
    /// radius 250 lie 120° apart.
    /// </summary>
    public Vector2[] GetCirclePositions(Vector2 origin, float radius, int count)
    {
        var result = new Vector2[count];

        float start = 0;
        float increment = (2 * Mathf.PI) / count;

        for (int i = 0; i < result.Length; i++)
        {
            result[i] = origin + new Vector2(Mathf.Sin(start), Mathf.Cos(start)) * radius;

            start += increment;
        }

        return result;
    }
}
