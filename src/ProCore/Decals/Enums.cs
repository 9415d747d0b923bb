/*
 * Declares enums for decal placement and view, grid module kinds, and the corridor and room names
 * ModuleManager uses as Resources asset names.
 */
using UnityEngine;

using ProCore.Decals;

using System;


namespace ProCore.Decals
{
public enum Placement
{
Fixed,
Random,
}

public enum DecalView
{
Organizational = 0,
Atlas = 1,
}
}

namespace Alrato.Grid{
public enum ModuleType {Corridor, Room, StartRoom, UltimateRoom}; 

}

	public enum CorridorType {Line, Angle, Slope, Top};
	public enum CorridorStyle {Basic};
    public enum Rooms {Room1, Room2, Room3, Room4,FirstRoom,Ultimate, Room5};
