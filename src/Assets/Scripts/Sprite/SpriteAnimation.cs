/*
 * Drives one property of a particle sprite (alpha, scale, rotation, position or frame index) from
 * a start value to an end value over the owning container's duration. Start wraps the sprite in a
 * SpriteParticle, applies the start value and runs an Animate coroutine on the game object,
 * keeping it in a list so StopAnimation can halt it. When a run ends it reports to the container,
 * which may pass the sprite to the next stage. SetContainer must be called before Start, since it
 * supplies the container, index, game reference and coroutine list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SpriteAnimation
{

    public SpriteAnimationType type;
    public int ix;
    SpriteAnimationContainer container;

    float from;
    float to;

    Vector3 fromWorldPos;
    Vector3 toWorldPos;

    WW2T ww2t;
    List<SpriteAnimationCoroutine> coroutines;

    /// <summary>
    /// Paired by index with ROTATION_TO, each pair gives start and end turns as fractions of a full
    /// circle; index 4, for example, turns from 0.8 to 0.5, which is 288 degrees back to 180.
    /// </summary>
    static float[] ROTATION_FROM = { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };
    static float[] ROTATION_TO = { 0.3f, 0.3f, 0.1f, 0.2f, 0.5f, 0.8f };

    int rotationIx;

    public SpriteAnimation(SpriteAnimationType type_, float from_, float to_)
    {
        type = type_;
        from = from_;
        to = to_;
    }

    /// <summary>
    /// For Rotate, the start and end values come from the rotation tables; other types leave from
    /// and to at zero.
    /// </summary>
    public SpriteAnimation(SpriteAnimationType type_)
    {
        type = type_;
        if (type == SpriteAnimationType.Rotate)
        {
            SetRandomRotationValue();
        }
    }

    /// <summary>
    /// Translate form: from and to are fixed at 0 and 1, so the animated value is used directly as
    /// the lerp factor between the two world positions.
    /// </summary>
    public SpriteAnimation(SpriteAnimationType type_, Vector3 fromWorldPos_, Vector3 toWorldPos_)
    {
        type = type_;
        fromWorldPos = fromWorldPos_;
        toWorldPos = toWorldPos_;
        from = 0f;
        to = 1f;
    }

    public void SetContainer(SpriteAnimationContainer container_, int ix_)
    {
        container = container_;
        ix = ix_;
        ww2t = container.ww2t;
        coroutines = new List<SpriteAnimationCoroutine>();
    }

    public void Start(GameObject spriteObject)
    {
        SpriteParticle particle = new SpriteParticle(spriteObject);
        particle.animationStart = Time.time;
        SetValue(particle, from);

        IEnumerator coroutine = Animate(particle);
        SpriteAnimationCoroutine sAC = new SpriteAnimationCoroutine(coroutine, particle);
        coroutines.Add(sAC);
        ww2t.game.StartCoroutine(coroutine);
    }

    IEnumerator Animate(SpriteParticle particle)
    {
        // Samples every stepDuration seconds, with progress equal to elapsed time over duration;
        // with duration 2 and step 0.5 the value is set at about 25%, 50%, 75% and 100%.
        // Mathf.Lerp clamps its factor, so a late last sample still lands on the end value.
        while (Time.time < particle.animationStart + container.duration)
        {
            yield return new WaitForSeconds(container.stepDuration);
            SetValue(particle, Mathf.Lerp(from, to, (Time.time - particle.animationStart) / container.duration));
        }

        // A new random pair is picked for the next particle that starts this animation.
        if (type == SpriteAnimationType.Rotate)
        {
            SetRandomRotationValue();
        }

        // Removing the entry before reporting keeps StopAnimation from reporting this particle a
        // second time.
        coroutines.Remove(particle.coroutine);
        ww2t.game.StopCoroutine(particle.coroutine.coroutine);
        container.AnimationFinished(this, particle);

    }

    void SetRandomRotationValue()
    {
        rotationIx = UnityEngine.Random.Range(0, ROTATION_FROM.Length);
        from = ROTATION_FROM[rotationIx];
        to = ROTATION_TO[rotationIx];
    }

    void SetValue(SpriteParticle particle, float value)
    {
        if (type == SpriteAnimationType.Fade)
        {
            Color oldColor = particle.particleSpriteRenderer.color;
            particle.particleSpriteRenderer.color = new Color(oldColor.r, oldColor.g, oldColor.b, value);
        }
        else if (type == SpriteAnimationType.Scale)
        {
            particle.particleSpriteRenderer.gameObject.transform.localScale = particle.baseScale * value;
        }
        else if (type == SpriteAnimationType.Rotate)
        {
            particle.particleSpriteRenderer.gameObject.transform.eulerAngles = new Vector3(0f, 0f, value * 360f);

        }
        else if (type == SpriteAnimationType.Translate)
        {
            particle.particleSpriteRenderer.gameObject.transform.position = Vector3.Lerp(fromWorldPos, toWorldPos, value);
        }
        else if (type == SpriteAnimationType.Animate)
        {
            // Animate values are frame indices, floored, so a run from 0 to 4 steps through frames
            // 0 to 4 of the director's atlas.
            int ix = Mathf.FloorToInt(value);
            particle.particleSpriteRenderer.sprite = ww2t.game.vM.spriteManager.GetParticleSprite(container.director.particleAtlasIx, ix);
        }
    }

    public void StopAnimation()
    {
        // Each tracked particle is reported to the container as finished, just as a normal end of
        // the run would be.
        foreach (SpriteAnimationCoroutine sAC in coroutines)
        {
            ww2t.game.StopCoroutine(sAC.coroutine);
            container.AnimationFinished(this, sAC.particle);
        }
    }
}
