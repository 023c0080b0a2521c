/// <summary>
/// Types of in-game gameplay modes.
/// </summary>
public enum GameType {
   
    /// <summary>
    /// Default mode. Player must match mosquito colour to splat it. To get a reward player must survive all levels.
    /// </summary>
	Survival = 0,
    /// <summary>
    /// Game mode in which player must squish all the blue mosquitoes, and none of the red. For reward player must complete as many errorless levels as possible.
    /// </summary>
    Friendlies = 1,
   
    /// <summary>
    /// Game mode in which player must squish all the blue mosquitoes as fast as possible. For reward player must complete as many levels in time allowed.
    /// </summary>
    Timed = 2
}
