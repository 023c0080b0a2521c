/*
 * Insect states in lifecycle order; Next moves to the following value and wraps Splat back to
 * Flying.
 */
using UnityEngine;

public enum InsectState
{
	Flying,
	Attack,
	Feed,
	Full,
	Splat
}

public static class MosquitoStateHelper
{
	public static InsectState Next(this InsectState @this)
	{
		if (@this == InsectState.Splat)
			return InsectState.Flying;

		
		return @this + 1;
	}
}
