/*
 * Keeps the sound on/off switch in PlayerPrefs under "sound_off" and sets AudioListener volume to
 * match: 0.5 when on, 0 when off.
 */
using UnityEngine;

public class SettingMgr
{
    // singleton
    static SettingMgr s_inst = new SettingMgr();
    public static SettingMgr instance
    {
        get
        {
            return s_inst;
        }
    }

    public void Start()
    {
        // Applies the saved setting at start-up.
        AudioListener.volume = sound_on ? 0.5f : 0;
    }

    public static bool sound_on
    {
        // A missing key reads as 0, so sound is on by default.
        get { return PlayerPrefs.GetInt("sound_off") == 0; }
        set
        {
            PlayerPrefs.SetInt("sound_off",  value ? 0 : 1);
            AudioListener.volume = value ? 0.5f : 0;
        }
    }

    public static void SwitchSounds()
    {
        if (sound_on)
        {
            sound_on = false;
        }
        else
        {
            sound_on = true;
        }
    }
}
