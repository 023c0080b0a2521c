/*
 * Lists nine mosquito kinds, from Basic through DragonFly, as named constants.
 */
using UnityEngine;

public enum MosquitoType
{
    Basic,
    Pregnant,
    Drunk,
    Exploder,
    Speedy,
    Armored,
    Baby,
    ButterFly,
    DragonFly,
}
