/*
 * Serializable inspector entry pairing a prefab with the number of instances ObjectPoolExt creates
 * for it when the pool is built.
 */
using UnityEngine;

[System.Serializable]
public class ObjectPoolExtAsset
{
    [SerializeField]
    GameObject _prefab;

    [SerializeField]
    int _count;

    public GameObject prefab
    {
        get {
            return _prefab;
        }
        set {
            _prefab = value;
        }
    }

    /// <summary>
    /// Name of prefab
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string name
    {
        get {
            // Fails when no prefab is assigned; the prefab's name is the key ObjectPoolExt files
            // the instances under.
            return prefab.name;
        }
    }

    public int count
    {
        get {
            return _count;
        }
        set {
            _count = value;
        }
    }
}
