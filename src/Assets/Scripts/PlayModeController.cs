/*
 * At Start, decides whether the game begins straight away in practise mode or waits behind the
 * arena menu. When asked, it hides that menu and starts the level after transitionTime seconds.
 * IsInTransition is true only during that wait.
 */
using System.Collections;
using UnityEngine;

public class PlayModeController : MonoBehaviour
{
    public GameObject arenaMenu;
    public GameObject levelControlGameObject;
    public float transitionTime;

    private bool isInTransition;

    void Start()
    {
        if (GameController.instance.isInPractiseMode)
        {
            TransitionToGamePanel();
        }
        else
        {
            ShowArenaMenu();
        }
    }

    public void TransitionToGamePanel()
    {
        arenaMenu.SetActive(false);
        StartCoroutine(Transition());
    }

    private IEnumerator Transition()
    {
        isInTransition = true;
        yield return new WaitForSeconds(transitionTime);
        isInTransition = false;
        // With a transitionTime of 0.5, StartGame runs 30 frames after the call.
        levelControlGameObject.GetComponent<ILevelController>().StartGame();
    }

    public bool IsInTransition()
    {
        return isInTransition;
    }

    public void ShowArenaMenu()
    {
        arenaMenu.SetActive(true);
    }
}
