/*
 * Holds the flag the Debug wrapper checks before logging or pausing.
 */
using UnityEngine;

public static class GLOBAL
{
    public static bool DEBUGMODE   = true;
}
