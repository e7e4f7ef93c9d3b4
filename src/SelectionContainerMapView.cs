using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SelectionContainerMapView keeps the selection markers that MapView shows for one side, by the selected Hex, HexSide and HexVertex.
/// </summary>
public class SelectionContainerMapView
{
	public Dictionary<Hex, Transform> hexes;
	public Dictionary<HexSide, Transform> hexSides;
	public Dictionary<HexVertex, Transform> hexVertices;

	/// <summary>
	/// All three maps start empty, so selections can be added and looked up right away.
	/// </summary>
	public SelectionContainerMapView()
	{
		hexes = new Dictionary<Hex, Transform>();
		hexSides = new Dictionary<HexSide, Transform>();
		hexVertices = new Dictionary<HexVertex, Transform>();
	}
}
