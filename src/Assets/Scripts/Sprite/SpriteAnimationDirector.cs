/*
 * Emits particle sprites from one position and passes each through an ordered chain of animation
 * containers. StartAnimation creates one particle at once, then a coroutine adds another every
 * particleFrequency seconds until maxParticles exist, or forever with PARTICLE_COUNT_ENDLESS. Each
 * new sprite enters the first container; ContainerFinished moves it on to the next container and
 * destroys it after the last. SetParticles and at least one AddContainer must come before
 * StartAnimation.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class SpriteAnimationDirector
{

    WW2T ww2t;
    List<SpriteAnimationContainer> containers;
    int particleCount;
    int maxParticles;
    float particleFrequency;
    Vector3 particlePos;
    int particleSpriteStartIx;
    public int particleAtlasIx;
    float particleScale;

    IEnumerator coroutine;

    public static int PARTICLE_COUNT_ENDLESS = -1;

    public SpriteAnimationDirector(WW2T ww2t_, int maxParticles_, float particleFrequency_)
    {
        ww2t = ww2t_;
        containers = new List<SpriteAnimationContainer>();
        maxParticles = maxParticles_;
        particleFrequency = particleFrequency_;
        particleCount = 0;

    }

    public void SetParticles(
        Vector3 particlePos_, int particleSpriteStartIx_,
        int particleAtlasIx_, float particleScale_)
    {
        particlePos = particlePos_;
        particleSpriteStartIx = particleSpriteStartIx_;
        particleAtlasIx = particleAtlasIx_;
        particleScale = particleScale_;
    }

    public void AddContainer(SpriteAnimationContainer container)
    {
        container.SetDirector(this, containers.Count, ww2t);
        containers.Add(container);
    }

    public void AddAnimation(SpriteAnimationContainer container, SpriteAnimation animation)
    {
        container.AddAnimation(animation);
    }

    public void StartAnimation()
    {
        CreateParticle();
        coroutine = CreateParticleCoroutine();
        ww2t.game.StartCoroutine(coroutine);
    }

    public void StopAnimation()
    {
        ww2t.game.StopCoroutine(coroutine);
        foreach (SpriteAnimationContainer container in containers)
        {
            container.StopAnimation();
        }
    }

    IEnumerator CreateParticleCoroutine()
    {
        // particleCount includes the particle made in StartAnimation, so maxParticles 3 gives one
        // at once and two more at particleFrequency intervals.
        while (maxParticles == PARTICLE_COUNT_ENDLESS || particleCount < maxParticles)
        {
            yield return new WaitForSeconds(particleFrequency);
            CreateParticle();
        }
    }

    void CreateParticle()
    {
        particleCount++;

        GameObject spriteObject = ww2t.game.vM.spriteManager.CreateParticleSprite(
            particlePos, particleAtlasIx, particleSpriteStartIx, particleScale
        );
        containers[0].StartAnimation(spriteObject);
    }

    public void ContainerFinished(SpriteAnimationContainer container, SpriteParticle particle)
    {

        // Advances by the container's position in the list: a particle leaving container 0 of 3
        // enters container 1, and one leaving container 2 is destroyed.
        if (container.ix < (containers.Count - 1))
        {
            int ix = container.ix + 1;
            containers[ix].StartAnimation(particle.spriteObject);
        }
        else
        {
            Object.Destroy(particle.spriteObject);
        }
    }
}
