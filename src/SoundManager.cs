/*
 * Plays four interface clips as one-shots on one audio source. Awake stores the component in
 * instance for other code to call, and the source and clips must be assigned before any play.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource audioSource;
    public AudioClip buttonClick;
    public AudioClip buttonClosed;
    public AudioClip buttonPlay;
    public AudioClip buyIAP;

    void Awake()
    {
        instance = this;
    }

    public void SoundButtonClick()
    {
        audioSource.PlayOneShot(buttonClick);
    }

    public void SoundButtonClosed()
    {
        audioSource.PlayOneShot(buttonClosed);
    }

    public void Sound_ButtonPlay()
    {
        audioSource.PlayOneShot(buttonPlay);
    }

    public void Sound_BuyIAP()
    {
        audioSource.PlayOneShot(buyIAP);
    }
}
