/*
 * Generic object pool that keeps inactive items in a queue under a container. Warm must run first,
 * because it creates the queue and pre-creates items. GetItem takes from the queue or creates a
 * new item when it is empty, so the pool grows as needed. ReturnItem moves an item back to the
 * initial position and queues it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool<T> : MonoBehaviour, IBasePoolInterface<T> where T : MonoBehaviour
{
    public Transform itemContainer;
    public T itemPrefab;

    protected Queue<T> items;
    protected T tempItem;
    protected Vector3 initialPosition;
    protected int initialCount;
    protected int createdItemCount;

    public void SetInitialPosition(Vector3 initialPosition) 
    {
        this.initialPosition = initialPosition;
    }

    /// <summary>
    /// Calling it again replaces the queue, so items queued before are no longer tracked.
    /// </summary>
    public void Warm(int initialCount)
    {
        items = new Queue<T>();
        for (int i = 0; i < initialCount; i++)
        {
            items.Enqueue(CreateItem());
        }
    }

    public T CreateItem() 
    {
        createdItemCount++;
        return Instantiate(itemPrefab, initialPosition, Quaternion.identity, itemContainer);
    }

    public virtual T GetItem()
    {
        if (0.Equals(items.Count) && createdItemCount < initialCount)
        {
            return CreateItem();
        }
        
        // An empty queue always leads to a new instance here.
        return 0 < items.Count ? items.Dequeue() : CreateItem();
    }

    public virtual void ReturnItem(T item) 
    {
        item.transform.position = initialPosition;
        items.Enqueue(item);
    }
}
