/*
 * Smoke shell that tracks the drifted smoke counters created from it and animates itself toward
 * the farthest one. Each SmokeDrifted calls AddDriftedSmoke while it initializes, and that needs
 * the list created in this shell's IsInitialized, so the shell must be initialized first. Disperse
 * sets strength 2, and when exactly three drifted counters exist it removes the farthest and picks
 * driftTo again. RemoveDriftedSmoke deletes every drifted counter. After each change the animation
 * is restarted so it matches the current drift state.
 */
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using System.Xml.Serialization;

public class SmokeShell : Smoke
{

    /// <summary>
    /// type is TYPE_ORIGINAL or TYPE_DISPERSED; it sets the starting strength and chooses the
    /// particle sprite.
    /// </summary>
    public int type;
    public string owner;

    /// <summary>
    /// Neither field is serialized; after loading they are rebuilt as each SmokeDrifted initializes
    /// and calls AddDriftedSmoke.
    /// </summary>
    [XmlIgnore]
    public SmokeDrifted driftTo;
    [XmlIgnore]
    public List<SmokeDrifted> smokeDrifteds;

    public static int TYPE_ORIGINAL = 0;
    public static int TYPE_DISPERSED = 1;

    public SmokeShell() : base()
    {

    }

    public SmokeShell(int locationID_, int type, string owner_) : base()
    {
        locationID = locationID_;
        owner = owner_;
        this.type = type;

        // An original shell starts at strength 3 and any other type at 2; height is 2 in both
        // cases.
        if (type == TYPE_ORIGINAL)
        {
            strength = 3;
        }
        else
        {
            strength = 2;
        }

        height = 2;
    }

    public override void IsInitialized()
    {
        isAnimated = true;

        // Created before the base call, so the list already exists if base initialization runs
        // code that reads it, such as StartAnimation.
        smokeDrifteds = new List<SmokeDrifted>();

        base.IsInitialized();
    }

    public void AddDriftedSmoke(SmokeDrifted smokeDrifted)
    {
        smokeDrifteds.Add(smokeDrifted);
        // driftTo stays on the farthest drifted counter; the strict comparison keeps the earlier
        // one on a tie, so distances 1, 2, 2 leave the first counter at distance 2.
        if ((driftTo == null) || (smokeDrifted.hex.DistanceFrom(hex) > driftTo.hex.DistanceFrom(hex)))
        {
            driftTo = smokeDrifted;
        }
        StopAnimation();
        StartAnimation();
    }

    public void Disperse()
    {
        StopAnimation();

        type = TYPE_DISPERSED;
        strength = 2;

        // Only with exactly three drifted counters is the farthest removed from both the list and
        // the scenario. driftTo is then chosen again among the two left, using the same
        // farthest-wins rule, and each gets strength 2. With any other count, the drifted counters
        // keep their strength.
        if (smokeDrifteds.Count == 3)
        {
            smokeDrifteds.Remove(driftTo);
            ww2t.scenario.RemoveCounter(driftTo);
            driftTo = null;

            foreach(SmokeDrifted sD in smokeDrifteds)
            {
                if ((driftTo == null) || (sD.hex.DistanceFrom(hex) > driftTo.hex.DistanceFrom(hex)))
                {
                    driftTo = sD;
                }
                sD.strength = strength;
                sD.Refresh();
            }
        }

        Refresh();
        StartAnimation();
    }

    public void RemoveDriftedSmoke()
    {
        // With no drifted smoke nothing happens, and the animation keeps running unchanged.
        if (smokeDrifteds.Count > 0)
        {
            StopAnimation();

            foreach(SmokeDrifted sD in smokeDrifteds)
            {
                ww2t.scenario.RemoveCounter(sD);
            }
            driftTo = null;
            smokeDrifteds.Clear();

            Refresh();
            StartAnimation();
        }
    }

    public void RestartAnimation()
    {
        StopAnimation();
        StartAnimation();
    }

    protected override void StartAnimation()
    {
        base.StartAnimation();

        // With drifted smoke the timings are shorter (1.0 and 1) than without (3.0 and 2.5).
        float time = smokeDrifteds.Count > 0 ? 1.0f : 3.0f;
        animationDirector = new SpriteAnimationDirector(ww2t, SpriteAnimationDirector.PARTICLE_COUNT_ENDLESS, time);

        int smokeSprite = type == TYPE_ORIGINAL ? SpriteManager.SPRITE_PARTICLE_SMOKE_ORIGINAL :
                                                  SpriteManager.SPRITE_PARTICLE_SMOKE_DISPERSED;
        animationDirector.SetParticles(hex.worldPos, smokeSprite, SpriteManager.SPRITE_PARTICLE_ATLAS_SMOKE, MapView.INFANTRY_SCALE);

        float smokeAnimationTime = smokeDrifteds.Count > 0 ? 1 : 2.5f;
        SpriteAnimationContainer animationContainer = new SpriteAnimationContainer(smokeAnimationTime, 0.25f);
        animationDirector.AddContainer(animationContainer);
        SpriteAnimation aBlend = new SpriteAnimation(SpriteAnimationType.Blend, 0, 0.7f);
        SpriteAnimation aSize = new SpriteAnimation(SpriteAnimationType.Scale, 1.0f, 2.5f);
        SpriteAnimation aRotate = new SpriteAnimation(SpriteAnimationType.Rotate);
        animationDirector.AddAnimation(animationContainer, aBlend);
        animationDirector.AddAnimation(animationContainer, aSize);
        animationDirector.AddAnimation(animationContainer, aRotate);

        // The drift container moves the particle from this hex to driftTo's hex while it rotates,
        // scales to 0.7 and fades to 0.4. It needs driftTo set whenever the list is non-empty,
        // which AddDriftedSmoke, Disperse and RemoveDriftedSmoke keep true.
        if (smokeDrifteds.Count > 0)
        {
            SpriteAnimationContainer animationContainer2 = new SpriteAnimationContainer(4f, 0.2f);
            animationDirector.AddContainer(animationContainer2);
            SpriteAnimation aRotateDrifted = new SpriteAnimation(SpriteAnimationType.Rotate);
            SpriteAnimation aMove = new SpriteAnimation(SpriteAnimationType.Translate, hex.worldPos, driftTo.hex.worldPos);
            SpriteAnimation aStop = new SpriteAnimation(SpriteAnimationType.Scale, 1.0f, 0.7f);
            SpriteAnimation aHide = new SpriteAnimation(SpriteAnimationType.Blend, 0.7f, 0.4f);
            animationDirector.AddAnimation(animationContainer2, aRotateDrifted);
            animationDirector.AddAnimation(animationContainer2, aMove);
            animationDirector.AddAnimation(animationContainer2, aStop);
            animationDirector.AddAnimation(animationContainer2, aHide);
        }

        // The final fade starts at the opacity the previous container ended with: 0.4 after a
        // drift, 0.7 otherwise.
        float blendToValue = smokeDrifteds.Count > 0 ? 0.4f : 0.7f;
        SpriteAnimationContainer animationContainer3 = new SpriteAnimationContainer(1f, 0.2f);
        animationDirector.AddContainer(animationContainer3);
        SpriteAnimation aBlend2 = new SpriteAnimation(SpriteAnimationType.Blend, blendToValue, 0f);
        animationDirector.AddAnimation(animationContainer3, aBlend2);

        animationDirector.StartAnimation();
    }

    public override void Refresh()
    {
        // don't display the smoke!
    }

}
