/*
 * Turns touches on a set of tagged buttons into an integer code. A plain tap yields its button's
 * single code. A drag that snaps across several buttons yields their codes as decimal digits in
 * visit order. FindPosCodeForTouchedButtons is polled each frame and returns POS_CODE_NONE until
 * the tracked finger ends, then returns the collected code and resets. While dragging, each
 * visited button's LineRenderer draws a segment from that button toward the next one or the
 * finger.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonController : MonoBehaviour
{
    public const int POS_CODE_NONE = 0;
    public const int POS_CODE_LEFT = 1;
    public const int POS_CODE_UP = 2;
    public const int POS_CODE_RIGHT = 3;
    public const int POS_CODE_DOWN = 4;
    public const int POS_CODE_MID = 5;

    /// <summary>
    /// Multi-digit codes are sequences of button codes built by AppendPosCode; 254 means the
    /// buttons with codes 2, 5 and 4 were visited in that order.
    /// </summary>
    public const int POS_CODE_SLOW_DOWN = 254;
    public const int POS_CODE_SLOW_DOWN_2 = 24;
    public const int POS_CODE_CLEAR = 153;
    public const int POS_CODE_CLEAR_2 = 13;
    public const int POS_CODE_JUMP = 351;
    public const int POS_CODE_JUMP_2 = 31;

    /// <summary>
    /// Order matters: Awake numbers these buttons 1, 2, 3 and so on, and PlayTappedAnimation maps a
    /// code back as code minus 1.
    /// </summary>
    public GameObject[] buttons;
    /// <summary>
    /// Compared against squared world-space distance, so this is a radius squared.
    /// </summary>
    public float sqrSnapRadius;
    public string buttonTag;

    private Dictionary<GameObject, int> buttonToPosCode = new Dictionary<GameObject, int>();
    private Dictionary<GameObject, Animator> buttonToAnimator = new Dictionary<GameObject, Animator>();
    private Dictionary<GameObject, LineRenderer> buttonToLineRenderer = new Dictionary<GameObject, LineRenderer>();
    /// <summary>
    /// One-slot buffer passed to FindStartTouch and Utility.FindTouchWithFingerId; its first slot
    /// is read afterwards as the tracked touch.
    /// </summary>
    private Touch[] touchRes = new Touch[1];

    private Camera mainCamera;
    private bool isTouching;
    private bool isDrawing;
    private LineRenderer lastLineRenderer;
    private int resPosCode;
    private GameObject firstTouchedButton;
    private int touchTrackingFingerId;

    void Awake()
    {
        int posCode = 1;
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttonToPosCode[buttons[i]] = posCode++;
            buttonToAnimator[buttons[i]] = buttons[i].GetComponent<Animator>();
            LineRenderer lineRenderer = buttons[i].GetComponent<LineRenderer>();
            buttonToLineRenderer[buttons[i]] = lineRenderer;
            // With no combo unlocked the lines get zero width, hiding the drag trail, but codes
            // are still collected.
            if (GameController.instance.IsAnyComboUnlocked() == false)
            {
                lineRenderer.widthMultiplier = 0;
            }
        }
    }

    void Start()
    {
        mainCamera = Camera.main;
    }

    public void PlayTappedAnimation(int posCode)
    {
        GameObject button = buttons[posCode - 1];
        buttonToAnimator[button].SetTrigger("Tapped");
    }

    public void Reset()
    {
        if (isDrawing)
        {
            EraseLines();
        }
        isTouching = false;
        isDrawing = false;
        lastLineRenderer = null;
        resPosCode = 0;
        firstTouchedButton = null;
    }

    private void EraseLines()
    {
        foreach (var keyValue in buttonToLineRenderer)
        {
            keyValue.Value.enabled = false;
        }
    }

    public int FindPosCodeForTouchedButtons()
    {
        if (Input.touchCount <= 0)
        {
            return POS_CODE_NONE;
        }

        // A gesture starts only on a touch in the Began phase over a tagged button. Its code
        // becomes the first digit, yet nothing is returned until the finger ends.
        if (isTouching == false)
        {
            GameObject touchedButton = FindStartTouch(this.touchRes);
            if (touchedButton != null)
            {
                this.isTouching = true;
                this.firstTouchedButton = touchedButton;
                this.touchTrackingFingerId = this.touchRes[0].fingerId;
                AppendPosCode(buttonToPosCode[touchedButton]);
            }
            return POS_CODE_NONE;
        }
        else
        {
            // If the tracked finger is no longer found among the touches, the gesture is treated
            // as ended and its code is delivered.
            if (Utility.FindTouchWithFingerId(this.touchTrackingFingerId, this.touchRes) == false)
            {
                int tmpResPosCode = resPosCode;
                Reset();
                return tmpResPosCode;
            }
            Touch touch = this.touchRes[0];
            switch (touch.phase)
            {
                // Began, Ended and Canceled on the tracked finger all end the gesture and return
                // the collected code.
                case TouchPhase.Began:
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    int tmpResPosCode = resPosCode;
                    Reset();
                    return tmpResPosCode;
                case TouchPhase.Moved:
                    {
                        RaycastHit2D hitResult = Utility.FindRayCastHit2D(mainCamera, touch.position);
                        GameObject touchedButton = hitResult.collider != null && hitResult.collider.gameObject.CompareTag(this.buttonTag) ? hitResult.collider.gameObject : null;
                        if (isDrawing == false)
                        {
                            // Drawing starts once the finger leaves the first button, including
                            // onto empty space. The first segment is anchored at that button's
                            // centre.
                            if (firstTouchedButton != touchedButton)
                            {
                                isDrawing = true;
                                lastLineRenderer = buttonToLineRenderer[firstTouchedButton];
                                lastLineRenderer.enabled = true;
                                lastLineRenderer.SetPosition(0, firstTouchedButton.transform.position);
                            }
                            return POS_CODE_NONE;
                        }
                        else
                        {
                            // Only snapping onto a different button appends a digit. Example:
                            // start on button 3, drag onto button 1 and release; codes 3 then 1
                            // give 31.
                            if (DrawLine(touch, touchedButton))
                            {
                                AppendPosCode(buttonToPosCode[touchedButton]);
                            }
                        }
                        return POS_CODE_NONE;
                    }
                case TouchPhase.Stationary:
                    return POS_CODE_NONE;
                default:
                    int tmpResPosCode2 = resPosCode;
                    Reset();
                    return tmpResPosCode2;
            }
        }
    }

    private bool DrawLine(Touch touch, GameObject touchedButton)
    {
        bool directionChanged = false;
        Vector2 worldPoint = Utility.ScreenToWorldPoint2D(mainCamera, touch.position);
        // A snap needs the finger on a tagged button and within the snap radius of its centre.
        if (touchedButton != null && SqrDistance(worldPoint, touchedButton.transform.position) <= sqrSnapRadius)
        {
            LineRenderer lineRenderer = buttonToLineRenderer[touchedButton];
            if (lineRenderer != lastLineRenderer)
            {
                directionChanged = true;
                // Closes the current segment exactly at the new button's centre, then starts that
                // button's own line from there. Each button owns one line, so revisiting a button
                // reuses its line.
                lastLineRenderer.SetPosition(1, touchedButton.transform.position);

                lastLineRenderer = lineRenderer;
                lastLineRenderer.enabled = true;
                lastLineRenderer.SetPosition(0, touchedButton.transform.position);
            }
        }
        // The open segment's end follows the finger every frame.
        lastLineRenderer.SetPosition(1, worldPoint);
        return directionChanged;
    }

    private float SqrDistance(Vector2 pos1, Vector2 pos2)
    {
        return (pos1 - pos2).sqrMagnitude;
    }

    private void AppendPosCode(int posCode)
    {
        // Each code adds one decimal digit; for example 2 then 5 gives 25.
        resPosCode *= 10;
        resPosCode += posCode;
    }

    private GameObject FindStartTouch(Touch[] res)
    {
        // Returns the first Began touch that hits a tagged button, skipping Began touches
        // elsewhere.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                RaycastHit2D hitResult = Utility.FindRayCastHit2D(mainCamera, touch.position);
                if (hitResult.collider != null && hitResult.collider.gameObject.CompareTag(this.buttonTag))
                {
                    res[0] = touch;
                    return hitResult.collider.gameObject;
                }
            }
        }
        return null;
    }
}
