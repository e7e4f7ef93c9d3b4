/*
 * Rubble counter for a location that stores its type and rotation. On initialization it records
 * whether its location is on ground level and registers with the location. It can also delete the
 * center-type locations above its own level in the hex, and it can play a smoke burst particle.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Xml.Serialization;

public class Rubble : MapCounter
{
    public int type;
    public bool isOnGroundLevel;
    public float rotation;

    public Rubble() : base()
    {
        
    }

    public Rubble(int locationID_, int type_, float rotation_) : base()
    {
        locationID = locationID_;
        type = type_;
        rotation = rotation_;
    }

    /// <summary>
    /// TYPE_STONE has no initializer, so its value is 0.
    /// </summary>
    public static int TYPE_UNDEFINED = -1;
    public static int TYPE_WOODEN = 1;
    public static int TYPE_STONE;

    public static float OBSTACLE_HEIGHT = 0.5f;

	public override void IsInitialized()
	{
        base.IsInitialized();

        // The flag is only ever set to true here; when the test fails, the serialized or default
        // value stays.
        if (location.IsOnGroundLevel())
        {
            isOnGroundLevel = true;
        }

        location.AddRubble(this);
	}

	public override void Remove()
	{
		base.Remove();

        location.RemoveRubble();
	}

    public void RemoveInvalidLocationFromMap()
    {
        // The center locations are copied into a SortedDictionary ordered by key, and each is
        // inserted at the front of a list, so the list runs from the largest key to the smallest
        // (keys 1, 2, 3 give 3, 2, 1). Looping over these copies stays valid while RemoveLocation
        // changes the hex.
        SortedDictionary<int, Location> buildings = new SortedDictionary<int, Location>(hex.GetLocationsByType(Location.TYPE_CENTER));
        List<Location> reversedBuildings = new List<Location>();
        foreach(KeyValuePair<int,Location> kvp in buildings)
        {
            reversedBuildings.Insert(0,kvp.Value);
        }

        foreach(Location l in reversedBuildings)
        {
            // Only locations strictly above the rubble's level are removed; its own level and
            // lower levels stay.
            if (l.level > location.level)
            {
                l.hex.RemoveLocation(l);
            }
        }
    }

    public void ShowRubbleParticle()
    {
        // A particle count of 1 is used here, where the other animations use
        // PARTICLE_COUNT_ENDLESS.
        SpriteAnimationDirector animationDirector = new SpriteAnimationDirector(ww2t, 1, 4f);
        animationDirector.SetParticles(hex.worldPos, SpriteManager.SPRITE_PARTICLE_SMOKE_ORIGINAL, SpriteManager.SPRITE_PARTICLE_ATLAS_SMOKE, MapView.INFANTRY_SCALE);

        // The first container fades in to 0.7 while it scales from 1 to 4.5 and rotates; the
        // second fades from 0.7 back to 0.
        SpriteAnimationContainer animationContainer = new SpriteAnimationContainer(3f, 0.25f);
        animationDirector.AddContainer(animationContainer);
        SpriteAnimation aSize = new SpriteAnimation(SpriteAnimationType.Blend, 0, 0.7f);
        SpriteAnimation aDetailed = new SpriteAnimation(SpriteAnimationType.Scale, 1.0f, 4.5f);
        SpriteAnimation aRotate = new SpriteAnimation(SpriteAnimationType.Rotate);
        animationDirector.AddAnimation(animationContainer, aSize);
        animationDirector.AddAnimation(animationContainer, aDetailed);
        animationDirector.AddAnimation(animationContainer, aRotate);

        SpriteAnimationContainer animationContainer2 = new SpriteAnimationContainer(1f, 0.2f);
        animationDirector.AddContainer(animationContainer2);
        SpriteAnimation aBlend = new SpriteAnimation(SpriteAnimationType.Blend, 0.7f, 0);
        animationDirector.AddAnimation(animationContainer2, aBlend);

        animationDirector.StartAnimation();
    }
}
