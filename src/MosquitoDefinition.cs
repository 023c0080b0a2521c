/*
 * Pairs a mosquito kind with a two-dimensional position in one value type.
 */
using UnityEngine;

public struct MosquitoDefinition
{
    public MosquitoType MosquitoType;
    public Vector2 RelativePosition;
}
