/*
 * Serializable flags for music and sound effects, both on by default.
 */
using Nova;
using UnityEngine;
using Nova.Manager;

[System.Serializable]
public class SoundSettings
{
    public bool MusicOn = true;
    public bool SfxOn = true;
}
