/*
 * Shows the player's XP on a row of digit displays and then plays a sound. The XP is the score
 * controller's current score, doubled once DoubleXPScore has been called since the object was last
 * enabled, and a flag set beforehand picks the new-best sound over the XP sound.
 */
using UnityEngine;

public class XPController : MonoBehaviour
{
    public ScoreController scoreController;
    public DigitController[] digits;

    private bool isXPDoubled;
    private bool needToPlayNewBestSound;

    // Not OnDisable: the menu is closed before its XP is read.
    void OnEnable()
    {
        isXPDoubled = false;
    }

    public int GetXPScore()
    {
        int score = scoreController.GetCurrentScore();
        // For example, a score of 15 shows as 30 once doubled.
        return isXPDoubled ? score * 2 : score;
    }

    public void DoubleXPScore()
    {
        isXPDoubled = true;
    }

    public void SetNeedToPlayNewBestSound(bool value)
    {
        needToPlayNewBestSound = value;
    }

    public void ShowXP()
    {
        ScoreController.ShowNumber(digits, GetXPScore(), true);
        if (needToPlayNewBestSound)
        {
            AudioController.instance.PlayNewBestClip();
        }
        else
        {
            AudioController.instance.PlayXPClip();
        }
    }
}
