/// <summary>
/// Contract for a pool of items: make a new one, take one out, give one back.
/// </summary>
public interface IBasePoolInterface<T> {
    T CreateItem();
    T GetItem();
    void ReturnItem(T item);
}
