/*
 * A marker component that records which character owns a pooled hit box.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
    public int OwnerIndex;
}
