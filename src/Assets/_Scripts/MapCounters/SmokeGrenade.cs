/*
 * Grenade smoke with strength 2 and height 2 that draws no counter and plays an endless particle
 * animation at its hex instead.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SmokeGrenade : Smoke
{

    public SmokeGrenade() : base()
    {

    }

    public SmokeGrenade(int locationID_) : base()
    {
        locationID = locationID_;
        strength = 2;
        height = 2;
    }

    public override void IsInitialized()
    {
        // Set before the base call so the flag is already true while base initialization runs.
        isAnimated = true;
        base.IsInitialized();
    }

    public override void Refresh()
    {
        // don't display the smoke!
    }

    protected override void StartAnimation()
    {
        base.StartAnimation();

        // The first container fades in to 0.7 while it scales from 1 to 2.5 and rotates; the
        // second fades from 0.7 to 0.
        animationDirector = new SpriteAnimationDirector(ww2t, SpriteAnimationDirector.PARTICLE_COUNT_ENDLESS, 2f);
        animationDirector.SetParticles(hex.worldPos, SpriteManager.SPRITE_PARTICLE_SMOKE_GRENADE, SpriteManager.SPRITE_PARTICLE_ATLAS_SMOKE, MapView.SMOKE_GRENADE_SCALE);

        SpriteAnimationContainer animationContainer = new SpriteAnimationContainer(2f, 0.25f);
        animationDirector.AddContainer(animationContainer);
        SpriteAnimation aBlend = new SpriteAnimation(SpriteAnimationType.Blend, 0, 0.7f);
        SpriteAnimation aSize = new SpriteAnimation(SpriteAnimationType.Scale, 1.0f, 2.5f);
        SpriteAnimation aRotate = new SpriteAnimation(SpriteAnimationType.Rotate);
        animationDirector.AddAnimation(animationContainer, aBlend);
        animationDirector.AddAnimation(animationContainer, aSize);
        animationDirector.AddAnimation(animationContainer, aRotate);

        SpriteAnimationContainer animationContainer2 = new SpriteAnimationContainer(1f, 0.2f);
        animationDirector.AddContainer(animationContainer2);
        SpriteAnimation aBlend2 = new SpriteAnimation(SpriteAnimationType.Blend, 0.7f, 0);
        animationDirector.AddAnimation(animationContainer2, aBlend2);

        animationDirector.StartAnimation();
    }

}
