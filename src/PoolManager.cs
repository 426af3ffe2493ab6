/*
 * Keeps lists of inactive, pre-instantiated Transforms keyed by a string, so objects can be reused
 * instead of created and destroyed. The generic methods build keys from typeof(T).ToString(),
 * while the others use the prefab's name or the given name, so an object must be returned under
 * the same key it was taken from. Get hands out the first idle entry and removes it, creating five
 * more through Init when none is left. BackToPool deactivates, reparents and re-adds an object.
 * The last PoolManager to run Awake becomes Instance.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class PoolManager: MonoBehaviour
{
    public static PoolManager Instance;
    Dictionary<string, List<Transform>> _pool = new Dictionary<string, List<Transform>>();

    private void Awake()
    {
        Instance = this;
    }

    //init
    public void Init<T>(T prefab,int size) where T:MonoBehaviour
    {
        string type = typeof(T).ToString();
        if (!_pool.ContainsKey(type))
        {
            _pool[type] = new List<Transform>();
        }
        else
        {
            // Adds size new objects even when some already exist: with 3 idle and size 5 it adds
            // 5, giving 8, and only a count of 5 or more skips.
            if(_pool[type].Count >= size)
            {
                return;
            }
        }

        for(int i =0;i< size; i++)
        {
            T t = Instantiate(prefab);
            t.gameObject.SetActive(false);
            // Renaming to the key replaces the "(Clone)" suffix that Instantiate adds.
            t.gameObject.name = type;
            t.transform.SetParent(transform);
            _pool[type].Add(t.transform);
        }
    }

    public void Init(Transform prefab, int size)
    {
        string type = prefab.name;
        if (!_pool.ContainsKey(type))
        {
            _pool[type] = new List<Transform>();
        }
        else
        {
            if (_pool[type].Count >= size)
            {
                return;
            }
        }

        for (int i = 0; i < size; i++)
        {
            Transform t = Instantiate(prefab);
            t.gameObject.SetActive(false);
            t.gameObject.name = type;
            t.transform.SetParent(transform);
            _pool[type].Add(t.transform);
        }
    }

    //Get
    public Transform Get(Transform prefab)
    {
        string type = prefab.name;
        if(_pool.ContainsKey(type) && _pool[type].Count > 0)
        {
            Transform t = _pool[type][0];
            _pool[type].RemoveAt(0);
            t.gameObject.SetActive(true);
            return t;
        }
        else
        {
            // Init finds fewer than 5 idle entries and adds 5, so the recursive call sees a
            // non-empty list and returns.
            Init(prefab, 5);
            return Get(prefab);
        }        
    }

    public Transform Get<T>(T prefab) where T:MonoBehaviour
    {
        string type = typeof(T).ToString();
        if (_pool.ContainsKey(type) && _pool[type].Count > 0)
        {
            Transform t = _pool[type][0];
            _pool[type].RemoveAt(0);
            t.gameObject.SetActive(true);
            return t;
        }
        else
        {
            Init(prefab, 5);
            return Get(prefab);
        }
    }

    //BackToPool
    public void BackToPool<T>(Transform tran) where T:MonoBehaviour
    {
        string type = typeof(T).ToString();
        tran.SetParent(transform);
        tran.gameObject.SetActive(false);
        tran.name = type;

        if(!_pool.ContainsKey(type))
        {
            _pool[type] = new List<Transform>();
        }

        // The Contains scan keeps a Transform returned twice from appearing twice in the list.
        if(!_pool[type].Contains(tran))
        {
            _pool[type].Add(tran);
        }
    }

    public void BackToPool<T>(T t) where T:MonoBehaviour
    {
        BackToPool<T>(t.transform);
    }

    public void BackToPool(string name, Transform tran)
    {
        tran.SetParent(transform);
        tran.gameObject.SetActive(false);
        tran.name = name;

        if (!_pool.ContainsKey(name))
        {
            _pool[name] = new List<Transform>();
        }

        if (!_pool[name].Contains(tran))
        {
            _pool[name].Add(tran);
        }
    }

    private void OnDestroy()
    {
        _pool.Clear();
        _pool = null;
    }
}
