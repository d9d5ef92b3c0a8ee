/*
 * One walk-path step: a grid position and the direction the walker faces there.
 */
using Pathfinding;
using UnityEngine;
using IsoTools.Animation;
using IsoTools;
using SolneNo.Audio;

public struct Waypoint
{
    public Vector3 pos;
    public DecorationDirection direction;

    public Waypoint(Vector3 _pos, DecorationDirection _direction)
    {
        pos = _pos;
        direction = _direction;
    }
}
