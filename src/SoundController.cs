/*
 * Scene-wide sound player: the instance set in Awake plays one-shot clips through the AudioSource
 * on its own GameObject, so overlapping sounds do not cut each other off.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController Instance;

    public AudioClip glassCrackSound;
    public AudioClip woodCrackSound;
    public AudioClip quickAttackSound;
    public AudioClip coinSound;
    public AudioClip keySound;
    public AudioClip winSound;

    private AudioSource audioSource;

    void Awake()
    {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySound(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
