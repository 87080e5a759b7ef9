/*
 * Turns a screen point into a 2D world point and probes it with a zero-length 2D raycast, and
 * scans this frame's touches, either for one finger id or for the first touch that began over a
 * collider with a wanted tag.
 */
using UnityEngine;

public static class Utility
{
    public static RaycastHit2D FindRayCastHit2D(Camera camera, Vector2 screenPoint)
    {
        // A zero direction makes the cast report only a collider that already contains the point.
        return Physics2D.Raycast(ScreenToWorldPoint2D(camera, screenPoint), Vector2.zero);
    }

    public static Vector2 ScreenToWorldPoint2D(Camera camera, Vector2 screenPoint)
    {
        return camera.ScreenToWorldPoint(screenPoint);
    }

    /// <summary>
    /// res is an output slot: on a match, element 0 gets the touch and true is returned; otherwise
    /// res is left as it was.
    /// </summary>
    public static bool FindTouchWithFingerId(int fingerId, Touch[] res)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.fingerId == fingerId)
            {
                res[0] = touch;
                return true;
            }
        }
        return false;
    }

    public static GameObject FindHitGameObject(Camera camera)
    {
        return FindHitGameObjectWithTag(camera, null);
    }

    // The object under a touch that began this frame; any tag when tag is null.
    public static GameObject FindHitGameObjectWithTag(Camera camera, string tag)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                RaycastHit2D hit = FindRayCastHit2D(camera, touch.position);
                if (hit.collider != null && (tag == null || hit.collider.gameObject.CompareTag(tag)))
                {
                    return hit.collider.gameObject;
                }
            }
        }
        return null;
    }
}
