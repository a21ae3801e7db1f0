/*
 * Groups public static boolean switches, each starting false; because they are static and
 * writable, any code can read or change them, and every reader sees the same values.
 */
using UnityEngine;

public class Debugger {
    public static bool GUI = false;
    public static bool IsDeveloper = false;
    public static bool Multiplayer = false;
    public static bool MultiplayerMessages = false;
    public static bool MultiplayerLobby = false;
    public static bool MultiplayerTimers = false;
    public static bool MultiplayerCallbacks = false;
    public static bool Platform = false;
}
