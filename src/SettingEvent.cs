/*
 * Holds the notification name string for the music-volume setting event.
 */
using UnityEngine;

public static class SettingEvent
{
    public static readonly string MotityMusicVolume = "SettingEvent.MotityMusicVolume";
}
