/*
 * Shows one decimal digit by picking a sprite from an array indexed 0–9, and can fire the
 * Animator's "Increment" trigger. The SpriteRenderer and Animator on the same object are fetched
 * in Awake.
 */
using UnityEngine;

public class DigitController : MonoBehaviour
{
    public Sprite[] sprites;

    private SpriteRenderer renderer;
    private Animator animator;
    int currentNum = 0;

    void Awake()
    {
        renderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
    }

    public void SetVisible(bool value)
    {
        renderer.enabled = value;
    }

    public void SetNum(int num, bool triggerAnimation)
    {
        // Only the last digit is kept. currentNum starts at 0, so a first call with 0 returns
        // early and leaves the scene's sprite unchanged.
        num = num % 10;

        if (currentNum == num)
        {
			return;
        }
        currentNum = num;
		renderer.sprite = sprites[num];
        if (triggerAnimation)
        {
            animator.SetTrigger("Increment");
        }
    }

    public void TriggerAnimation()
    {
		animator.SetTrigger("Increment");
    }
}
