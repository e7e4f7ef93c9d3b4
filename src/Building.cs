/*
 * Places multi-hex buildings on the hex map and tracks the stairwells between their levels.
 * AddToMap picks a footprint from the factory check, sizeType and variantType. It walks from the
 * anchor hex in steps relative to rotation, records the hexes in hexesInCreation and registers
 * each one with the map. GetDirections then reports which neighbours of a hex belong to the same
 * building, using hexesInCreation when the inherited hex list is empty. Stairwells are stored as
 * id pairs with the lower level first, so the add, remove and lookup methods must all build pairs
 * the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;


    /// <summary>
    /// XmlInclude lets XmlSerializer read and write WoodenBuilding and StoneBuilding objects held
    /// in fields declared as Building.
    /// </summary>
    [XmlInclude(typeof(WoodenBuilding))]
    [XmlInclude(typeof(StoneBuilding))]
    public class Building : Terrain2D
	{
        public static String TYPE_WOODEN = "wooden";
        public static String TYPE_STONE = "stone";
        
		public string type;
		/// <summary>
		/// Selects the footprint size in AddToMap. For ordinary buildings a value n gives n + 1
		/// hexes, so 0 gives 1 hex and 5 gives 6 hexes. FactoryBuilding reuses 0 and 1 for its
		/// 9-hex and 11-hex layouts. SetType writes this field and GetMyType reads it.
		/// </summary>
		public int sizeType;
		/// <summary>
		/// Selects the shape within one sizeType. A size and variant pair that AddToMap does not
		/// list places nothing.
		/// </summary>
		public int variantType;
		/// <summary>
		/// Copied from the anchor hex's worldPos when AddToMap places the building. It keeps its
		/// earlier value if no footprint branch matches.
		/// </summary>
		public float worldPosX;
		public float worldPosY;
		/// <summary>
		/// Each entry links two stacked locations by id, with the lower level first (see
		/// AddStairwell).
		/// </summary>
		public List<KeyPair> stairwells;
        /// <summary>
        /// Private, so XmlSerializer does not persist it. Only AddToMap assigns it, fresh on each
        /// call, and it is read only when the inherited hexes list is null or empty.
        /// </summary>
        private List<Hex> hexesInCreation;

		/// <summary>
		/// Parameterless constructor needed by XmlSerializer. It leaves stairwells unassigned,
		/// unlike the full constructor.
		/// </summary>
		public Building (){}


		/// <summary>
		/// Always passes Terrain2D.ID_BUILDING to the base, whatever the subclass, and starts with
		/// an empty stairwell list.
		/// </summary>
		public Building(int terrainID_, string type_, int sizeType_, int variantType_, float rotation_, float scale_) : base(terrainID_, Terrain2D.ID_BUILDING)
		{
			this.type = type_;
			this.sizeType = sizeType_;
			this.variantType = variantType_;
			this.rotation = rotation_;
			this.scale = scale_;
			stairwells = new List<KeyPair>();
		}

        /// <summary>
        /// Returns the id the map gives for the anchor hex h; the return values of the other
        /// AddBuilding calls are ignored. Example: an ordinary building with sizeType 3 and
        /// variantType 4 steps forward from h three times along rotation, giving a straight row of
        /// four hexes. If no branch matches, hexesInCreation holds only h, nothing is registered
        /// and 0 is returned.
        /// </summary>
        public override int AddToMap(Map map, Hex h)
        {
            int locationID = 0;
            // Reset on every call, so placing the building again does not keep hexes from an
            // earlier footprint.
            hexesInCreation = new List<Hex>();
            hexesInCreation.Add(h);
            // The factory check must come first. FactoryBuilding's size constants are 0 and 1, so
            // without it factories would fall into the ordinary sizeType 0 and 1 branches.
            if (Is(typeof(FactoryBuilding)))
            {
                if (sizeType == FactoryBuilding.SIZE_TYPE_1)
                {
                    if (variantType == 0)
                    {
                        // Nine-hex factory: a row of four from h along rotation, plus both side
                        // neighbours of h, both side neighbours of h2 and the +60 neighbour of h3.
                        Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                        Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
                        Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 0f);
                        Hex h5 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                        // 360 - 60 + rotation points the same way as rotation + 300, the side
                        // opposite rotation + 60.
                        Hex h6 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);

                        Hex h7 = map.GetHexInDirectionOfRotation(h2.x, h2.y, 60f + rotation);
                        Hex h8 = map.GetHexInDirectionOfRotation(h2.x, h2.y, 360f - 60f + rotation);
                        Hex h9 = map.GetHexInDirectionOfRotation(h3.x, h3.y, 60f + rotation);

                        hexesInCreation.Add(h2);
                        hexesInCreation.Add(h3);
                        hexesInCreation.Add(h4);
                        hexesInCreation.Add(h5);
                        hexesInCreation.Add(h6);
                        hexesInCreation.Add(h7);
                        hexesInCreation.Add(h8);
                        hexesInCreation.Add(h9);

                        // The building's world position is the anchor hex's position, not the
                        // centre of the footprint.
                        worldPosX = h.worldPos.x;
                        worldPosY = h.worldPos.y;
                        locationID = map.AddBuilding(h, this);
                        map.AddBuilding(h2, this);
                        map.AddBuilding(h3, this);
                        map.AddBuilding(h4, this);
                        map.AddBuilding(h5, this);
                        map.AddBuilding(h6, this);
                        map.AddBuilding(h7, this);
                        map.AddBuilding(h8, this);
                        map.AddBuilding(h9, this);
                    }
                }

                else if (sizeType == FactoryBuilding.SIZE_TYPE_2)
                {
                    if (variantType == 0)
                    {
                        // Eleven-hex factory: a row of four from h, and on the +60 side h5 with
                        // the hex ahead of it. On the other side is a row of four (h6, h8, h9,
                        // h10), plus h11 one step further out from h6.
                        Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                        Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
                        Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 0f);
                        Hex h5 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                        Hex h6 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);
                        Hex h7 = map.GetHexInDirectionOfRotation(h5.x, h5.y, rotation + 0f);
                        Hex h8 = map.GetHexInDirectionOfRotation(h6.x, h6.y, rotation + 0f);
                        Hex h9 = map.GetHexInDirectionOfRotation(h8.x, h8.y, rotation + 0f);
                        Hex h10 = map.GetHexInDirectionOfRotation(h9.x, h9.y, rotation + 0f);
                        Hex h11 = map.GetHexInDirectionOfRotation(h6.x, h6.y, 360f - 60f + rotation);

                        hexesInCreation.Add(h2);
                        hexesInCreation.Add(h3);
                        hexesInCreation.Add(h4);
                        hexesInCreation.Add(h5);
                        hexesInCreation.Add(h6);
                        hexesInCreation.Add(h7);
                        hexesInCreation.Add(h8);
                        hexesInCreation.Add(h9);
                        hexesInCreation.Add(h10);
                        hexesInCreation.Add(h11);

                        worldPosX = h.worldPos.x;
                        worldPosY = h.worldPos.y;
                        locationID = map.AddBuilding(h, this);
                        map.AddBuilding(h2, this);
                        map.AddBuilding(h3, this);
                        map.AddBuilding(h4, this);
                        map.AddBuilding(h5, this);
                        map.AddBuilding(h6, this);
                        map.AddBuilding(h7, this);
                        map.AddBuilding(h8, this);
                        map.AddBuilding(h9, this);
                        map.AddBuilding(h10, this);
                        map.AddBuilding(h11, this);
                    }
                }
            }
                
                
            else if(sizeType == 0)
            {
                // Single-hex building: only the anchor is registered, and GetDirections gives it
                // no directions.
                worldPosX = h.worldPos.x;
                worldPosY = h.worldPos.y;
                locationID = map.AddBuilding(h, this);
            }
                
			else if(sizeType == 1)
            {
                // Two hexes: the anchor and its neighbour along rotation.
                Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                hexesInCreation.Add(h2);

                worldPosX = h.worldPos.x;
                worldPosY = h.worldPos.y;
                locationID = map.AddBuilding(h, this);
                map.AddBuilding(h2, this);
            }

			else if(sizeType == 2)
			{
				// Variants 0 and 1 share one compact triangle: h, its forward neighbour and its
				// +60 neighbour.
				if(variantType == 0 || variantType == 1)
				{
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);

					worldPosX = h.worldPos.x;
					worldPosY = h.worldPos.y;
					locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
				}
				else if(variantType == 2)
				{
                    // Variant 2 takes the neighbours at +120 and +240, a bent three-hex row
                    // centred on h.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 120f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 240f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);

					worldPosX = h.worldPos.x;
					worldPosY = h.worldPos.y;
					locationID = map.AddBuilding(h, this);
					map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
				}
				else
				{
                    // Any variant other than 0, 1 or 2 gets the same shape as variant 2.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 120f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 240f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);

					worldPosX = h.worldPos.x;
					worldPosY = h.worldPos.y;
					locationID = map.AddBuilding(h, this);
					map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
				}
			}

			else if(sizeType == 3)
			{
				if(variantType == 0 || variantType == 1)
				{
                    // Two hexes ahead of h plus h's neighbour on the rotation + 300 side.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
					Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
					Hex h4 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);

					worldPosX = h.worldPos.x;
					worldPosY = h.worldPos.y;
					locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
					map.AddBuilding(h4, this);
				}
                else if(variantType == 2)
                {
                    // Two rows of two: h and its forward neighbour, then the +60 neighbour and the
                    // hex ahead of it.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 0f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
                    map.AddBuilding(h3, this);
                    map.AddBuilding(h4, this);
                }
                else if(variantType == 3)
                {
                    // h with three neighbours, at forward, +60 and +300.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
                    map.AddBuilding(h3, this);
                    map.AddBuilding(h4, this);
                }
                else if(variantType == 4)
                {
                    // A straight row of four along rotation.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 0f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
                    map.AddBuilding(h3, this);
                    map.AddBuilding(h4, this);
                }
                else if(variantType == 5)
                {
                    // Each step turns 60 degrees further than the one before: forward from h, +60
                    // from h2, +120 from h3. Variants above 5 place nothing for this size.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 60f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 120f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
                    map.AddBuilding(h3, this);
                    map.AddBuilding(h4, this);
                }
			}

			else if(sizeType == 4)
			{
				if(variantType == 0)
				{
                    // A row of three from h, plus h4 on the +60 side and the hex ahead of h4.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                    Hex h5 = map.GetHexInDirectionOfRotation(h4.x, h4.y, rotation + 0f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);
                    hexesInCreation.Add(h5);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
                    map.AddBuilding(h3, this);
                    map.AddBuilding(h4, this);
                    map.AddBuilding(h5, this);
				}
                else if(variantType == 1)
                {
                    // A chain that turns 60 degrees more at each step, at 0, 60, 120 and 180, so
                    // it curls back around h.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
					Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 60f);
					Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 120f);
					Hex h5 = map.GetHexInDirectionOfRotation(h4.x, h4.y, rotation + 180f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);
                    hexesInCreation.Add(h5);

					worldPosX = h.worldPos.x;
					worldPosY = h.worldPos.y;
					locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
					map.AddBuilding(h4, this);
					map.AddBuilding(h5, this);
                }
				
				else if(variantType == 2)
				{
                    // h with four neighbours, at forward, +60, +240 and +300.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 240f);
                    Hex h5 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);
                    hexesInCreation.Add(h5);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
					map.AddBuilding(h4, this);
					map.AddBuilding(h5, this);
				}
			}

			else if(sizeType == 5)
			{
				if(variantType == 0)
				{
					// A row of three from h and a parallel row of three starting at h's +300
					// neighbour.
					Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
					Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
					Hex h4 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);
					Hex h5 = map.GetHexInDirectionOfRotation(h4.x, h4.y, rotation + 0f);
					Hex h6 = map.GetHexInDirectionOfRotation(h5.x, h5.y, rotation + 0f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);
                    hexesInCreation.Add(h5);
                    hexesInCreation.Add(h6);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
					map.AddBuilding(h4, this);
					map.AddBuilding(h5, this);
					map.AddBuilding(h6, this);
                }
				else if(variantType == 1)
                {
                    // A row of four from h, plus h2's +60 and +120 neighbours.
                    Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
                    Hex h3 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 0f);
                    Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 0f);
                    Hex h5 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 60f);
                    Hex h6 = map.GetHexInDirectionOfRotation(h2.x, h2.y, rotation + 120f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);
                    hexesInCreation.Add(h5);
                    hexesInCreation.Add(h6);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
                    map.AddBuilding(h3, this);
                    map.AddBuilding(h4, this);
                    map.AddBuilding(h5, this);
                    map.AddBuilding(h6, this);
                }
				else if(variantType == 2)
				{
					// Three rows of two: h and h2 in the middle, h3 with the hex ahead of it on
					// the +300 side, and h5 with the hex ahead of it on the +60 side.
					Hex h2 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 0f);
					Hex h3 = map.GetHexInDirectionOfRotation(h.x, h.y, 360f - 60f + rotation);
					Hex h4 = map.GetHexInDirectionOfRotation(h3.x, h3.y, rotation + 0f);
					Hex h5 = map.GetHexInDirectionOfRotation(h.x, h.y, rotation + 60f);
					Hex h6 = map.GetHexInDirectionOfRotation(h5.x, h5.y, rotation + 0f);
                    hexesInCreation.Add(h2);
                    hexesInCreation.Add(h3);
                    hexesInCreation.Add(h4);
                    hexesInCreation.Add(h5);
                    hexesInCreation.Add(h6);

                    worldPosX = h.worldPos.x;
                    worldPosY = h.worldPos.y;
                    locationID = map.AddBuilding(h, this);
                    map.AddBuilding(h2, this);
					map.AddBuilding(h3, this);
					map.AddBuilding(h4, this);
					map.AddBuilding(h5, this);
					map.AddBuilding(h6, this);
				}
			}
            return locationID;
		}

        /// <summary>
        /// An ordinary single-hex building connects to nothing, so it gets an empty list. Every
        /// other building, including a factory whose sizeType is 0, reports the neighbouring hexes
        /// it shares.
        /// </summary>
        public override List<Direction> GetDirections( Hex h, WW2T ww2t)
        {
            List<Direction> directions = null;

            if ( !Is(typeof(FactoryBuilding)) && sizeType == 0)
            {
                directions = new List<Direction>();
            }
            else
            {
                directions = GetDirectionsOfSameBuildingNeighbourHexes(h, ww2t);
            }
            return directions;
        }

        /// <summary>
        /// Tests each entry of Map.ALL_DIRECTIONS from h and keeps those whose neighbour is part of
        /// this building. The inherited hexes list is used when it has entries; otherwise
        /// hexesInCreation is used, so AddToMap must already have run on this instance. Example:
        /// for the anchor of a sizeType 1 building, only the direction along rotation reaches h2.
        /// </summary>
        private List<Direction> GetDirectionsOfSameBuildingNeighbourHexes(Hex h, WW2T ww2t)
        {
            List<Direction> directions = new List<Direction>();

            List<Hex> hexesOfBuilding = null;
            if (hexes == null || hexes.Count == 0)
            {
                hexesOfBuilding = hexesInCreation;
            }
            else
            {
                hexesOfBuilding = hexes;
            }

            foreach (Direction d in Map.ALL_DIRECTIONS)
            {
                Hex neighbourHex = ww2t.map.GetHexInDirectionOfHex(h, d);
                // A null neighbour, meaning no hex lies that way, is skipped instead of being
                // tested for membership.
                if (neighbourHex != null)
                {
                    if (hexesOfBuilding.Contains(neighbourHex))
                    {
                        directions.Add(d);
                    }
                }
            }
            return directions;
        }

        /// <summary>
        /// Puts the location with the lower level first, so the result does not depend on argument
        /// order. When the levels are equal, l2 goes first. Nothing stops the same pair being added
        /// twice, and each Remove call then drops only one copy.
        /// </summary>
        public void AddStairwell(Location l1, Location l2)
		{
			KeyPair k;
			if(l1.level < l2.level)
			{
				k = new KeyPair(l1.id, l2.id);
			}
			else
			{
				k = new KeyPair(l2.id, l1.id);
			}

			stairwells.Add(k);
		}

		/// <summary>
		/// Builds the pair the same way as AddStairwell and has the view manager show the removal
		/// at the lower location (l2 when the levels are equal). Only then is the pair removed and
		/// the inspection view refreshed.
		/// </summary>
		public void RemoveStairwell(Location l1, Location l2)
		{
			KeyPair k;
			if(l1.level < l2.level)
			{
				k = new KeyPair(l1.id, l2.id);
                l1.ww2t.game.vM.Display("RemoveStairwell", l1);
			}
			else
			{
				k = new KeyPair(l2.id, l1.id);
                l1.ww2t.game.vM.Display("RemoveStairwell", l2);
			}
			stairwells.Remove(k);
			l1.ww2t.inspection.Refresh();
		}

        /// <summary>
        /// Drops the stairwell below l while l still exists, before the base class removes the
        /// location itself.
        /// </summary>
        public override void RemoveLocation(Location l)
        {
            if (l.HasStairwellDown())
            {
                RemoveStairwell(l, l.GetStairwellDownLocation());
            }
            base.RemoveLocation(l);
        }

		/// <summary>
		/// Order-independent lookup that uses the same lower-level-first pairing as AddStairwell.
		/// </summary>
		public bool HasStairwell(Location l1, Location l2)
		{
			bool hasNeighbour = false;
			KeyPair k;
			if(l1.level < l2.level)
			{
				k = new KeyPair(l1.id, l2.id);
			}
			else
			{
				k = new KeyPair(l2.id, l1.id);
			}
			hasNeighbour = (stairwells.Contains(k));
			return hasNeighbour;
		}


		public bool HasStairwellUp(Location l)
		{
			bool hasStairwellUp = false;
            // Looks in l's hex for a location of the same type one level up. Without one the
            // answer is false; otherwise the pair (l, higher) must be stored, which matches the
            // lower-first order.
            Location higherLocation = l.hex.GetLocationByTypeAndLevel(l.type, l.level + 1);
            if (higherLocation != null)
            {
                hasStairwellUp = (stairwells.Contains(new KeyPair(l.id, higherLocation.id) ) );
            }
			return hasStairwellUp;
		}


		public bool HasStairwellDown(Location l)
		{
			bool hasStairwellDown = false;
			// Mirror of HasStairwellUp: here the lower location's id comes first in the pair.
			Location lowerLocation = l.hex.GetLocationByTypeAndLevel(l.type, l.level - 1);
			if(lowerLocation != null)
			{
				hasStairwellDown = (stairwells.Contains( new KeyPair(lowerLocation.id, l.id) ) );
			}
			return hasStairwellDown;
		}

        /// <summary>
        /// Stops at the first location that holds any unit of enemySide. A building with no
        /// locations reports false.
        /// </summary>
        public bool ContainsEnemyUnit(string enemySide)
        {
            bool foundEnemy = false;
            foreach (Location loc in locations)
            {
                if (loc.GetUnits(enemySide).Count > 0)
                {
                    foundEnemy = true;
                    break;
                }
            }
            return foundEnemy;
        }

		/// <summary>
		/// Applies the side to every location of the building, passing false as the second argument
		/// of Location.SetControl.
		/// </summary>
		public void SetControl(string side)
		{
			foreach(Location loc in locations)
			{
				loc.SetControl(side, false);
			}
		}


		/// <summary>
		/// True only when every location is controlled by side. With no locations the loop never
		/// runs and the result is true.
		/// </summary>
		public bool IsControlledBy(string side)
		{
			bool isControlled = true;
			foreach(Location loc in locations)
			{
				if(loc.IsControlledBy(side) == false)
				{
					isControlled = false;
					break;
				}
			}

			return isControlled;
		}

        public override bool IsScalable()
        {
            return true;
        }

        public override int GetVariant()
        {
            return variantType;
        }

        public override void SetVariant(int variantType_)
        {
            variantType = variantType_;
        }

        /// <summary>
        /// The type index passed here becomes sizeType, so a later AddToMap uses the footprint of
        /// that size, and GetMyType reads it back.
        /// </summary>
        public override void SetType(int typeID)
        {
            base.SetType(typeID);
            sizeType = typeID;
            
        }

        public override int GetMyType()
        {
            return sizeType;
        }
    }
