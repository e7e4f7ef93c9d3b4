/*
 * Per-animation state for one sprite: the object, its renderer, and the scale taken when the
 * animation starts, which Scale animations multiply by the animated value.
 */
using UnityEngine;

public class SpriteParticle
{
    public float animationStart;
    public float stepStart;
    public GameObject spriteObject;
    public SpriteRenderer particleSpriteRenderer;
    public Vector3 baseScale;
    public SpriteAnimationCoroutine coroutine;

    public SpriteParticle(GameObject spriteObject_)
    {
        spriteObject = spriteObject_;
        particleSpriteRenderer = spriteObject.GetComponent<SpriteRenderer>();

        baseScale = spriteObject.transform.localScale;
    }
}
