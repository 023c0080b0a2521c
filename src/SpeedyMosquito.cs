using UnityEngine;

/// <summary>
/// Uses MosquitoBase behaviour unchanged.
/// </summary>
public class SpeedyMosquito : MosquitoBase {

    // Use this for initialization
    protected void Start () {
        base.Start();
	}

    // Update is called once per frame
    protected void Update () {
        if (PauseHelper.IsPaused) return;
        base.Update();
	}
}
