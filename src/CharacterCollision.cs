/*
 * Read-only record of one kill: which character caused it, which one died, and whether the hit
 * landed on the head or the tail.
 */
using UnityEngine;

public struct CharacterCollision
{
    private Character _killer;
    private Character _killed;
    private CharacterCollisionPoint _collisionPoint;

    public CharacterCollision(Character killer, Character killed, CharacterCollisionPoint colPoint)
    {
        _killer = killer;
        _killed = killed;
        _collisionPoint = colPoint;
    }

    public Character Killer { get { return _killer; } }
    public Character Killed { get { return _killed; } }
    public CharacterCollisionPoint CollisionPoint { get { return _collisionPoint; } }
}
