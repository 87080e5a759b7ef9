/*
 * Runs one combo button of three kinds (jump, clear or slow). Awake hides the button when its kind
 * is locked. While the XP score is below comboXPExpence, the mask is moved to dim the button, and
 * launching a combo charges that XP. A jump combo is single-use: it deactivates after one launch,
 * or once jumpComboAvailableTimeSinceStart seconds have passed, and Reset re-enables it if it is
 * unlocked. Other combos start CoolDownAnimation, which slides the mask along Y at the speed set
 * in Start and keeps IsComboReady false until it ends. GameController.instance is read from Awake
 * onward, so it must already be set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComboController : MonoBehaviour
{
    public float coolDownTime;
    public float startPositionY;
    public float endPositionY;
    public int comboXPExpence;
    public GameObject mask;

    public bool isJumpCombo;
    public float jumpComboAvailableTimeSinceStart;
    public int jumpNum;
    public float fastForwardMultiplier;
    public float fastForwardNuggetAnimationMultiplier;

    public bool isClearCombo;
    
    public bool isSlowCombo;
    public float slowEffectiveTime;
    public float slowDownMultiplier;

    private bool isCoolDown = true;
    private float speed;
    private Vector3 maskOriginalPosition;

    private float elapsedTimeSinceComboLaunch;

    private float elapsedTimeSinceStart;

    private void Awake()
    {
        if (isJumpCombo)
        {
            if (!GameController.instance.IsComboJumpUnlocked())
            {
				gameObject.SetActive(false);
            }
            else
            {
                // Level numbers other than 1, 2 or 3 leave the jump values as set in the
                // Inspector.
                switch (GameController.instance.GetComboJumpLevelNum())
                {
                    case 1:
                        jumpNum = 30;
                        fastForwardMultiplier = 20f;
                        fastForwardNuggetAnimationMultiplier = 2f;
                        break;
                    case 2:
                        jumpNum = 60;
                        fastForwardMultiplier = 40f;
                        fastForwardNuggetAnimationMultiplier = 4f;
                        break;
                    case 3:
                        jumpNum = 100;
                        fastForwardMultiplier = 60f;
                        fastForwardNuggetAnimationMultiplier = 6f;
                        break;
                }
            }
        }
        else if (isClearCombo)
        {
            if (!GameController.instance.IsComboClearUnlocked())
            {
                gameObject.SetActive(false);
            }
        }	
        else if (isSlowCombo)
        {
			if (!GameController.instance.IsComboSlowUnlocked())
			{
				gameObject.SetActive(false);
			}
		}
    }

    void Start()
    {
        if (!isJumpCombo)
        {
            // The mask must cover the Y distance in coolDownTime seconds. For example, start 0,
            // end 2 and coolDownTime 4 give 0.5 units per second. Jump combos have no cool-down,
            // so they skip this.
            speed = (endPositionY - startPositionY) / coolDownTime;  
        }
        
        // A world position is captured here so that UnShadowIndicator can restore it after
        // ShadowIndicator has moved the mask to its parent's origin.
        maskOriginalPosition = mask.transform.position;
    }

    private void ShadowIndicator()
    {
        mask.transform.localPosition = Vector3.zero;
    }

    private void UnShadowIndicator()
    {
        mask.transform.position = maskOriginalPosition;
    }

    void Update()
    {
        if (gameObject.activeSelf)
        {
            if (GameController.instance.GetXpScore() < comboXPExpence)
            {
                ShadowIndicator();
            }
            else
            {
                UnShadowIndicator();
            }

            if (isJumpCombo)
            {
                // The availability window only counts frames while the button is active. Reset
                // sets it back to zero.
                elapsedTimeSinceStart += Time.deltaTime;
                if (elapsedTimeSinceStart > jumpComboAvailableTimeSinceStart)
                {
                    gameObject.SetActive(false);
                }
            }   
        }
    }

    public void Reset()
    {
        // A jump combo restarts its availability window and reappears only if still unlocked.
        // Other kinds drop any running cool-down and become ready again.
        if (isJumpCombo)
        {
            elapsedTimeSinceStart = 0f;
            gameObject.SetActive(GameController.instance.IsComboJumpUnlocked());
        }
        else
        {
            isCoolDown = true;
            elapsedTimeSinceComboLaunch = 0f;
            // This stops a CoolDownAnimation in progress, so it cannot later set isCoolDown or
            // move the mask after the reset.
            StopAllCoroutines();
        }
    }

    public bool IsComboReady()
    {
        // The button is ready only when all three hold: it is active, it is affordable and it is
        // not cooling down.
        return gameObject.activeSelf && GameController.instance.GetXpScore() >= comboXPExpence && isCoolDown;
    }
    
    public void LaunchComboCoolDownAnimation()
    {
        if (IsComboReady())
        {
            // XP is charged before the kind is checked, so every launch pays, including a jump
            // launch that then hides the button.
            GameController.instance.SubXpScore(comboXPExpence);

            if (isJumpCombo)
            {
                gameObject.SetActive(false);
            }
            else
            {
                // After paying, the remaining XP decides what happens. With cost 10 and score 15,
                // the 5 left is below 10, so the mask dims and no cool-down runs, which leaves
                // isCoolDown true. With score 25, the 15 left is enough, so the cool-down starts.
                if (GameController.instance.GetXpScore() < comboXPExpence)
                {
                    ShadowIndicator();
                }
                else
                {
                    // The coroutine is started by name. Reset's StopAllCoroutines still stops it.
                    StartCoroutine("CoolDownAnimation");
                }   
            }
        }
    }

    private IEnumerator CoolDownAnimation()
    {
        // Cleared first, so IsComboReady reports false for the whole animation.
        isCoolDown = false;

        mask.transform.localPosition = Vector3.zero;

        Vector3 newPosition;
        // A do-while always moves the mask at least once. Its local Y grows as speed × elapsed
        // time and ends near endPositionY − startPositionY, measured from the parent origin.
        do
        {
            elapsedTimeSinceComboLaunch += Time.deltaTime;
            newPosition = Vector3.zero;
            newPosition.y += speed * elapsedTimeSinceComboLaunch;
            mask.transform.localPosition = newPosition;

            yield return null;
        } while (elapsedTimeSinceComboLaunch < coolDownTime);
       
        isCoolDown = true;
        // Cleared so the next launch starts its timing from zero.
        elapsedTimeSinceComboLaunch = 0f;
       
    }
}
