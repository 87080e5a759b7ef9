/*
 * Holds the current score in memory and shows it on digit sprites, animated on increments and not
 * on Reset.
 */
using UnityEngine;

public class ScoreController : MonoBehaviour
{
    public DigitController[] digits;

    private int score;

    public void Reset()
    {
        score = 0;
        ShowNumber(digits, score, false);
    }

    public void IncrementScore()
    {
        score++;
        ShowNumber(digits, score, true);
    }

    public int GetCurrentScore()
    {
        return score;
    }

    // digits[0] is the units; leading zeros are hidden.
    public static void ShowNumber(DigitController[] digits, int number, bool animate)
    {
        // For 42 with four digits, the digits get 42, 4, 0 and 0, with visibility on, on, off and
        // off; a score of zero shows only the units.
        int power = 1;
        for (int i = 0; i < digits.Length; i++)
        {
            digits[i].SetNum(number / power, animate);
            digits[i].SetVisible(i == 0 || number >= power);
            power *= 10;
        }
    }
}
