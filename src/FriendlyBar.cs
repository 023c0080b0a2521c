/*
 * Keeps a row of friendly insects in step with a count. Setting Value revives the first Value
 * entries and slaps the rest, and DecrementValue lowers the count by one, but not below zero.
 */
using UnityEngine;

public class FriendlyBar : MonoBehaviour
{
	public InsectBase[] Friendlies;
	int value;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public int Value
	{
		get
		{
			return this.value;
		}
		set
		{
			for (int i=0; i<Friendlies.Length; i++)
			{
				// With Value 2 and four friendlies, indexes 0 and 1 are revived if splatted, and 2
				// and 3 are slapped if flying.
				if (i > (value-1))
				{
					if (Friendlies[i].State == InsectState.Flying)
					{
						Friendlies[i].Slap();
					}
				}
				else
				{
					if (Friendlies[i].State == InsectState.Splat)
					{
						Friendlies[i].State = InsectState.Flying;
						Friendlies[i].Sprite.alpha =1;
					}
				}
			}
			
			this.value = value;
		}
	}

	public void DecrementValue()
	{
		if (Value > 0)
		{
			Value--;
		}
	}

	public void SetActive(bool value)
	{
		foreach (var i in Friendlies)
		{
			i.gameObject.active = value;
			i.State = InsectState.Flying;
		}

		gameObject.active = value;
	}
}
