/*
 * A friendly insect that uses the default friendly fly sound unless one is set. Outside demo mode,
 * a slap first lowers the scene's friendly bar by one and then runs the usual slap handling.
 */
using UnityEngine;

public class FriendlyBase : InsectBase
{
	protected void Awake()
	{
		if (FlySound == null)
		{
			FlySound = SceneReferences.Instance.AudioReferences.DefaultFriendlyFlySound;
		}

		base.Awake();
	}

	// Use this for initialization
	protected void Start()
	{
		base.Start();
	}
	
	// Update is called once per frame
	protected void Update()
	{
		base.Update();
	}

	public override void Slap()
	{
		if (isDemo) return;

		DecrementValue();

		base.Slap();
	}

	protected virtual void DecrementValue()
	{
		SceneReferences.Instance.FriendlyBar.DecrementValue();
	}
}
