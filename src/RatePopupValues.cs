/*
 * Read-only accessors over two integers filled in from Unity serialized data. Nothing here checks
 * their values.
 */
using System;
using UnityEngine;

[Serializable]
public class RatePopupValues
{
    public int AfterSession => afterSession;

    public int MinGameTime => minGameTime;

    [SerializeField] private int afterSession;
    [SerializeField] private int minGameTime;
}
