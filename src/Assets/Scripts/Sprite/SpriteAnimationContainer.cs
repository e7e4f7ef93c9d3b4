/*
 * Groups animations that run side by side on one sprite with a shared duration and sampling step,
 * forming one stage in the director's chain. StartAnimation launches every animation on the
 * sprite, and only the completion of the animation added last is passed on to the director, which
 * then starts the next stage or destroys the sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimationContainer
{

    public WW2T ww2t;
    public SpriteAnimationDirector director;
    public int ix;
    public float duration;
    public float stepDuration;
    List<SpriteAnimation> animations;


    public SpriteAnimationContainer(float duration_, float stepDuration_)
    {
        animations = new List<SpriteAnimation>();
        duration = duration_;
        stepDuration = stepDuration_;
    }

    public void SetDirector(SpriteAnimationDirector director_, int ix_, WW2T ww2t_)
    {
        director = director_;
        ix = ix_;
        ww2t = ww2t_;
    }
    public void AddAnimation(SpriteAnimation animation)
    {
        animation.SetContainer(this, animations.Count);
        animations.Add(animation);
    }



    public void StartAnimation(GameObject spriteObject)
    {

        foreach (SpriteAnimation animation in animations)
        {
            animation.Start(spriteObject);
        }
    }

    public void StopAnimation()
    {
        foreach (SpriteAnimation animation in animations)
        {
            animation.StopAnimation();
        }
    }

    public void AnimationFinished(SpriteAnimation animation, SpriteParticle particle)
    {
        // Finishes of the other animations are ignored, so the last-added one should be the one
        // that ends last.
        if (animation.ix == animations.Count - 1)
        {
            director.ContainerFinished(this, particle);
        }
    }





}
