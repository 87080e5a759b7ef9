/*
 * Plays every interface sound through the one AudioSource on its own object, fetched in Awake, and
 * offers the static instance to other scripts. Each public Play method picks a clip. The two
 * button methods can also take an action that runs once the clip's length has passed, which
 * ResumeMenuTouchDetect uses to show an ad after the click sound.
 */
using System;
using System.Collections;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    public AudioClip buttonClickedClip;
    public AudioClip buttonTappedClip;
    public AudioClip buttonUninteractableClip;
    public AudioClip resumeMenuPopUpClip;
    public AudioClip inGameButtonTappedClip;
    public AudioClip inGameComboSlowClip;
    public AudioClip inGameComboClearClip;
    public AudioClip xpDoubleClip;
    public AudioClip xpClip;
    public AudioClip newBestClip;

    private AudioSource audioSource;

    void Awake()
    {
        instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayButtonClickedClip(Action onFinished = null)
    {
        Play(buttonClickedClip, onFinished);
    }

    public void PlayButtonTappedClip(Action onFinished = null)
    {
        Play(buttonTappedClip, onFinished);
    }

    public void PlayButtonUninteractableClip()
    {
        Play(buttonUninteractableClip);
    }

    public void PlayResumeMenuPopUpClip()
    {
        Play(resumeMenuPopUpClip);
    }

    public void PlayInGameButtonTappedClip()
    {
        Play(inGameButtonTappedClip);
    }

    public void PlayInGameComboSlowClip()
    {
        Play(inGameComboSlowClip);
    }

    public void PlayInGameComboClearClip()
    {
        Play(inGameComboClearClip);
    }

    public void PlayXPDoubleClip()
    {
        Play(xpDoubleClip);
    }

    public void PlayXPClip()
    {
        Play(xpClip);
    }

    public void PlayNewBestClip()
    {
        Play(newBestClip);
    }

    private void Play(AudioClip clip, Action onFinished = null)
    {
        // PlayOneShot lets clips overlap instead of cutting off one that is already playing.
        audioSource.PlayOneShot(clip);
        if (onFinished != null)
        {
            // The delay is the clip's own length, so the action starts when the sound ends; in the
            // example scene that is 0.1 s.
            StartCoroutine(RunAfter(clip.length, onFinished));
        }
    }

    private IEnumerator RunAfter(float seconds, Action action)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
