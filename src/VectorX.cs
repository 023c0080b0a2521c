/*
 * Two floats laid out sequentially in memory.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public class VectorX
{
	public float x;
	public float y;
}
