/*
 * Pairs an animation coroutine with its particle and sets the particle's back-link, so the
 * coroutine can be found and stopped later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteAnimationCoroutine
{
    public IEnumerator coroutine;
    public SpriteParticle particle;

    public SpriteAnimationCoroutine(IEnumerator coroutine_, SpriteParticle particle_)
    {
        coroutine = coroutine_;
        particle = particle_;

        particle.coroutine = this;
    }
}
