/*
 * Lists seven stage states, from Stopped through ReadyToStart, as an internal enum with no access
 * modifier.
 */
using UnityEngine;

enum StageState
{
    Stopped,
    Paused,
    Running,
    Win,
    Lose,
    Ended,
    ReadyToStart
}
