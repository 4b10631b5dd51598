/*
 * Keeps one audio object alive across scenes and mutes or unmutes sound through the mixer's
 * isSound parameter, which is reset to unmuted on each enable.
 */
using UnityEngine;
using UnityEngine.Audio;

public class Immortal : MonoBehaviour {
    public static Immortal instance = null;

    [SerializeField] private AudioMixer _audioMixed;
    /// <summary>
    /// -80 dB is the mixer's silent level; 0 dB is normal volume.
    /// </summary>
    private float unmute = 0f, mute = -80f;
    private  string sound = "isSound";

    private void OnEnable()
    {
        _audioMixed.SetFloat(sound, unmute);

        instance = this;
        DontDestroyOnLoad(gameObject);
    }
    public void MuteSound()
    {
        _audioMixed.SetFloat(sound, mute);
    }
    public void UnmuteSound()
    {
        _audioMixed.SetFloat(sound, unmute);
    }
}
