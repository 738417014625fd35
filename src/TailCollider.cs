/*
 * Exposes the owning Character of a tail collider, read-only and assigned in the inspector.
 */
using UnityEngine;

public class TailCollider : MonoBehaviour
{
    [SerializeField]
    private Character owner;
    public Character Owner { get { return owner; } }
}
