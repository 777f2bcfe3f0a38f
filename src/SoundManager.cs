/*
 * Each public call picks one clip and passes it to Play, which loads it into the one shared source
 * and starts it, so a new sound replaces whichever clip that source held.
 */
using UnityEngine;

/// <summary>
/// Plays the game scene's own sounds, each its own clip.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public AudioSource source;
    public AudioClip battleStartClip;
    public AudioClip winClip;
    public AudioClip loseClip;
    public AudioClip dayClip;
    public AudioClip nightClip;

    public void PlayBattleStartSound()
    {
        Play(battleStartClip);
    }

    public void PlayWinSound()
    {
        Play(winClip);
    }

    public void PlayLoseSound()
    {
        Play(loseClip);
    }

    public void PlayBackgroundSound(bool isDay)
    {
        Play(isDay ? dayClip : nightClip);
    }

    void Play(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
    }
}
