/*
 * Recycles objects of type T through a stack, with optional hooks to create, prepare on hand-out,
 * reset on return and destroy. Get draws from the stack first and falls back to CreateLogic, while
 * Save keeps at most MaxStored items and hands the overflow to DestroyLogic.
 */
using System;
using System.Collections.Generic;

public class GenericPool<T> : IDisposable
{
    public Func<T> CreateLogic;
    public Func<T, T> GetLogic;
    public Func<T, T> SaveLogic;
    public Action<T> DestroyLogic;

    public int MaxStored = 100;

    private Stack<T> store = new Stack<T>();

    public GenericPool()
    {
    }

    public T Get()
    {
        T item;

        if (store.Count > 0)
        {
            item = store.Pop();
        }
        else if (CreateLogic != null)
        {
            item = CreateLogic();
        }
        else
        {
            // With an empty stack and no CreateLogic the caller gets default(T), and GetLogic is
            // not applied.
            return default(T);
        }

        if (GetLogic != null)
        {
            item = GetLogic(item);
        }
        return item;
    }

    public void Save(T item)
    {
        if (store.Count < MaxStored)
        {
            if (SaveLogic != null)
            {
                item = SaveLogic(item);
            }
            store.Push(item);
        }
        else if (DestroyLogic != null)
        {
            // Past MaxStored and without DestroyLogic, the item is simply dropped.
            DestroyLogic(item);
        }
    }

    public void Dispose()
    {
        if (DestroyLogic != null)
        {
            foreach(T item in store)
            {
                DestroyLogic(item);
            }
            store.Clear();
        }
    }
}
