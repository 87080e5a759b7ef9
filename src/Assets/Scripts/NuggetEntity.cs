/*
 * Drives one nugget through its SpriteRenderer, Animator and Rigidbody2D, fetched in Awake, and
 * keeps the id that was set together with its sprite. Level controls move it in local coordinates.
 * Scene.Nuggets reads its id and its last animator trigger to print it.
 */
using UnityEngine;

public class NuggetEntity : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private Animator animator;
    private Rigidbody2D body;
    private int id;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        body = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Sprite and id change together, so the id always belongs to the sprite last set.
    /// </summary>
    public void ChangeSpriteAndId(Sprite sprite, int id)
    {
        spriteRenderer.sprite = sprite;
        this.id = id;
    }

    public void ChangeSpriteAndColorAndId(Sprite sprite, Color color, int id)
    {
        spriteRenderer.color = color;
        ChangeSpriteAndId(sprite, id);
    }

    public int GetId()
    {
        return id;
    }

    // Local positions: FixedTimeLevelControl parents its nuggets.
    public void SetPositionX(float x)
    {
        Vector3 position = transform.localPosition;
        position.x = x;
        transform.localPosition = position;
    }

    public float GetPositionX()
    {
        return transform.localPosition.x;
    }

    public void Reposition(Vector2 position)
    {
        // The z coordinate is kept; only x and y move.
        transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
    }

    public void ChangeVelocity(Vector2 velocity)
    {
        body.velocity = velocity;
    }

    public Vector2 GetVelocity()
    {
        return body.velocity;
    }

    public void SetAnimationSpeed(float speed)
    {
        animator.speed = speed;
    }

    public void StartSolvedAnimation()
    {
        // Scene prints a nugget with * while this is its latest trigger.
        animator.SetTrigger("Solved");
    }

    public void ResetAnimation()
    {
        animator.SetTrigger("Reset");
    }
}
