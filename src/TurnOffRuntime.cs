/*
 * On Awake, the attached Light is disabled when LightsOff is set, enabled otherwise.
 */
using UnityEngine;

class TurnOffRuntime : MonoBehaviour
{
    public bool LightsOff;

    private void Awake()
    {
        GetComponent<Light>().enabled = !LightsOff;
    }
}
