/*
 * Slides bar left from local x 0 to -barWidth over a set number of seconds, advanced in Update
 * while running. Pause and Resume stop and restart it without losing the elapsed time.
 */
using UnityEngine;

public class ProgressController : MonoBehaviour
{
    public GameObject bar;
    public float barWidth;

    private float duration;
    private float elapsedTime;
    private bool isRunning;

    void Update()
    {
        if (isRunning)
        {
            // Clamping stops the bar at -barWidth. With a duration of 30 and a barWidth of 5.625,
            // 15 s gives x = -2.8125.
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, duration);
            SetBarX(-barWidth * elapsedTime / duration);
        }
    }

    public void StartTransition(float seconds)
    {
        Reset();
        duration = seconds;
        isRunning = true;
    }

    public void Pause()
    {
        isRunning = false;
    }

    public void Resume()
    {
        isRunning = true;
    }

    public void Reset()
    {
        isRunning = false;
        elapsedTime = 0f;
        SetBarX(0f);
    }

    private void SetBarX(float x)
    {
        Vector3 position = bar.transform.localPosition;
        position.x = x;
        bar.transform.localPosition = position;
    }
}
