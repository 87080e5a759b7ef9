/*
 * Chooses the image, text, banner and new-best sound shown on the results plate after a run ends.
 * Arena runs use the three-argument SetContent, which compares the score with leaderboard slots.
 * Practise runs use the two-argument SetContent, which compares it with the practise best. When no
 * best is beaten, both fall back to SetNonBestContent. It grades the score against the best in
 * bands and picks a random text within the chosen band.
 */
using System;
using UnityEngine;

public class AppraisalController : MonoBehaviour
{
    public ScoreController scoreController;

    // Game Over Banner
    public GameObject bannerGameOver;

    // Sprite Renderers
    public SpriteRenderer imagePlateRenderer;
    public SpriteRenderer textPlateRenderer;

    // Manipulate XP Sound
    public XPController xpController;

    // Sprites
    public Sprite[] appraisalImages;
    public Sprite[] appraisalTexts;

    // Setters
    public void SetContent(int newScore, int[] bestLeaderBoardScores, int practiseBestScore)
    {
        // Slots are checked from index 2 down to 0, so the highest index beaten wins, and a
        // negative slot is skipped. Example: slots {50, 80, 120} with score 100 fail slot 2, beat
        // slot 1, and show text 14.
        if (bestLeaderBoardScores[2] >= 0 && newScore > bestLeaderBoardScores[2])
        {
            bannerGameOver.SetActive(true);
            imagePlateRenderer.sprite = appraisalImages[6];
            textPlateRenderer.sprite = appraisalTexts[15];
            xpController.SetNeedToPlayNewBestSound(true);
        }
        else if (bestLeaderBoardScores[1] >= 0 && newScore > bestLeaderBoardScores[1])
        {
            bannerGameOver.SetActive(true);
            imagePlateRenderer.sprite = appraisalImages[6];
            textPlateRenderer.sprite = appraisalTexts[14];
            xpController.SetNeedToPlayNewBestSound(true);
        }
        else if (bestLeaderBoardScores[0] >= 0 && newScore > bestLeaderBoardScores[0])
        {
            bannerGameOver.SetActive(true);
            imagePlateRenderer.sprite = appraisalImages[6];
            textPlateRenderer.sprite = appraisalTexts[13];
            xpController.SetNeedToPlayNewBestSound(true);
        }
        else
        {
            xpController.SetNeedToPlayNewBestSound(false);
            SetNonBestContent(newScore, practiseBestScore);
        }
    }

    public void SetContent(int newScore, int practiseBestScore)
    {
        // The first practise result ever shown gets image and text 0 with no banner. The flag is
        // cleared here so later runs are graded normally.
        if (GameController.instance.IsFirstPlay())
        {
            GameController.instance.SetIsFirstPlay(false);

            bannerGameOver.SetActive(false);
            imagePlateRenderer.sprite = appraisalImages[0];
            textPlateRenderer.sprite = appraisalTexts[0];

            xpController.SetNeedToPlayNewBestSound(true);
        }
        else if (newScore > practiseBestScore)
        {
            bannerGameOver.SetActive(true);
            imagePlateRenderer.sprite = appraisalImages[6];
            textPlateRenderer.sprite = appraisalTexts[12];

            xpController.SetNeedToPlayNewBestSound(true);
        }
        else
        {
            xpController.SetNeedToPlayNewBestSound(false);
            SetNonBestContent(newScore, practiseBestScore);
        }
    }

    private void SetNonBestContent(int newScore, int bestScore)
    {
        bannerGameOver.SetActive(false);
        // Bests under 100 are treated as 100. Example: best 50 and score 35 give ratio 0.35, image
        // 3 and a text from 3 to 5.
        int decentScore = bestScore >= 100 ? bestScore : 100;
        float ratio = newScore / (float)decentScore;
        if (ratio >= 0.7f)
        {
            // Random.Range with int bounds excludes the upper bound, so each band picks one of
            // three texts, here 9 to 11.
            int index = UnityEngine.Random.Range(9, 12);
            imagePlateRenderer.sprite = appraisalImages[5];
            textPlateRenderer.sprite = appraisalTexts[index];
        }
        else if (ratio >= 0.5f)
        {
            int index = UnityEngine.Random.Range(6, 9);
            imagePlateRenderer.sprite = appraisalImages[4];
            textPlateRenderer.sprite = appraisalTexts[index];
        }
        else if (ratio >= 0.3f)
        {
            int index = UnityEngine.Random.Range(3, 6);
            imagePlateRenderer.sprite = appraisalImages[3];
            textPlateRenderer.sprite = appraisalTexts[index];
        }
        else
        {
            // The lowest band uses the same random index, 0 to 2, for both image and text.
            int index = UnityEngine.Random.Range(0, 3);
            imagePlateRenderer.sprite = appraisalImages[index];
            textPlateRenderer.sprite = appraisalTexts[index];
        }
    }
}
