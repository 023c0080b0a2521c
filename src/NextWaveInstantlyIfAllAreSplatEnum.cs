/// <summary>
/// A three-state option that holds DoNotOverride, True or False, so it can carry "no choice" as
/// well as yes and no.
/// </summary>
public enum NextWaveInstantlyIfAllAreSplatEnum
{
    DoNotOverride,
    True,
    False,
}
