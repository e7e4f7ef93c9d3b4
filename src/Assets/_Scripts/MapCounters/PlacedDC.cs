/*
 * Marks a demolition charge placed at a location. It stores the charge's id so the link survives
 * XML serialization, looks the charge up again on initialization and registers itself with it. It
 * plays an endless pulsing particle animation and does no refresh work of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class PlacedDC : MapCounter
{

    public int dcID;
    [XmlIgnore]
    public DemolitionCharge dc;

    public PlacedDC() : base()
    {

    }

    public PlacedDC(Location location_, DemolitionCharge dc_) : base()
    {
        locationID = location_.id;
        dc = dc_;
        dcID = dc.id;
    }

    public override void IsInitialized()
    {
        // Set before the base call, so the flag is already true while base initialization runs, as
        // in the other animated counters.
        isAnimated = true;
        base.IsInitialized();

        // dc is not serialized, so after loading only dcID is filled and the charge is found by
        // id; a counter built with the constructor already holds it.
        if (dc == null)
        {
            dc = (DemolitionCharge)ww2t.scenario.GetCounterByID(dcID);
        }
        dc.SetPlacedDC(this);
    }

    public override void Remove()
    {
        dc.RemovePlacedDC();
        base.Remove();
    }

    /// <summary>
    /// Empty override replaces the base refresh, so this counter does no refresh work of its own.
    /// </summary>
    public override void Refresh()
    {

    }

    protected override void StartAnimation()
    {
        base.StartAnimation();

        animationDirector = new SpriteAnimationDirector(ww2t, SpriteAnimationDirector.PARTICLE_COUNT_ENDLESS, 3f);
        animationDirector.SetParticles(hex.worldPos, SpriteManager.SPRITE_PARTICLE_PLACED_DC, SpriteManager.SPRITE_PARTICLE_ATLAS_SMOKE, MapView.PLACED_DC_SCALE);

        // MAIN CONTAINER:
        SpriteAnimationContainer containerMAIN = new SpriteAnimationContainer(1.5f, 0.25f);
        animationDirector.AddContainer(containerMAIN);

        // The main container scales the particle up to 1.25; the subsequent container scales it
        // down to 0.8.
        SpriteAnimation aSIZE = new SpriteAnimation(SpriteAnimationType.Scale, 1f, 1.25f);

        animationDirector.AddAnimation(containerMAIN, aSIZE);

        // SUBSEQUENT CONTAINER:
        SpriteAnimationContainer containerSUBSEQUENT = new SpriteAnimationContainer(1.5f, 0.25f);
        animationDirector.AddContainer(containerSUBSEQUENT);

        SpriteAnimation aSIZEShrink = new SpriteAnimation(SpriteAnimationType.Scale, 1f, 0.8f);

        animationDirector.AddAnimation(containerSUBSEQUENT, aSIZEShrink);

        animationDirector.StartAnimation();
    }

}
