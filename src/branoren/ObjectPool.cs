using System;
using UnityEngine;
using System.Collections.Generic;

namespace branoren
{
    /// <summary>
    /// Same pool scheme as ObjectPoolExt, but with inspector entries and an option to refuse
    /// growth.
    /// </summary>
    [System.Serializable]
    public class ObjectPool : MonoBehaviour
    {
        /// An list of prefab's to create as pool and theit count.
        public ObjectPoolEntry[] entries;
        /// An object just for grouping in hierarchy
        protected GameObject containerObject;
        /// <summary>
        /// When false, an empty pool makes getObjectByName return null instead of cloning.
        /// </summary>
        public bool isDynamic = true;

        /// Fast access to objects which are already on scene (when scene starts)
        private Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();
        
        public static ObjectPool instance
        {
            get;
            private set;
        }

        // Awake is always called before any Start functions
        public void Awake()
        {
            // The last instance to wake wins. A second ObjectPool replaces the first without any
            // error.
            instance = this;
        }
        
        public void OnEnable()
        {
            // Built once, as ObjectPoolExt is; enabling it again keeps the pool.
            if (containerObject != null) return;
            containerObject = new GameObject("objectPool");
            pool = new Dictionary<string, List<GameObject>>();
            
            // Throws if entries is null.
            for (int index = 0; index < entries.Length; ++index)
            {
                ObjectPoolEntry entry = entries[index];
                this.createRepository(entry.prefab, entry.count);
            }
        }
        
        /// Create prefab and install it to scene
        public static GameObject getInstance(string objectType)
        {
            return instance.getObjectByName(objectType);
        }
        
        public GameObject getObjectByName(string objectName)
        {
            if (this.pool.ContainsKey(objectName))
            {
                // Pool has some elemets
                if (this.pool[objectName].Count > 1)
                {
                    // Index 0 is the template, so free objects are taken from index 1.
                    GameObject gameObject = this.pool[objectName][1];
                    
                    this.pool[objectName].RemoveAt(1);
                    
                    gameObject.transform.parent = null;
                    gameObject.SetActive(true);
                    
                    return gameObject;

                } else
                {
                    if (isDynamic)
                    {
                        GameObject prefab = this.pool[objectName][0];
                        // The new copy gets the pool key as its name, so it can be returned to the
                        // pool later.
                        GameObject gameObject = GameObject.Instantiate(prefab) as GameObject;
                        gameObject.name = objectName;
                        gameObject.SetActive(true);

                        return gameObject;
                    }

                    // Callers must handle null when the pool is fixed and has run out.
                    return null;
                }
            } else
            {
                throw new UnityException("Cannot find prefab '" + objectName + "'.");
            }
        }
        
        /// Hide gameObject & save it to pool
        public static void poolInstance(GameObject gameObject)
        {
            instance.poolObject(gameObject);
        }
        
        /// Hide gameObject & save it to pool
        public static void poolInstance(Transform transform)
        {
            instance.poolObject(transform.gameObject);
        }
        
        public static void poolInstanceFromResourses(string fileName, int count)
        {
            // A missing resource gives null, and createRepository then throws "Prefab is null."
            GameObject prefab = Resources.Load(fileName) as GameObject;
            instance.createRepository(prefab, count);
        }
        
        ///	Hide gameObject & save it to pool
        public void poolObject(GameObject gameObject)
        {
            if (this.pool.ContainsKey(gameObject.name))
            {
                List<GameObject> list = this.pool[gameObject.name];

                if (list.Contains(gameObject))
                {
                    throw new UnityException("Object " + gameObject + " is already in pool.");
                }

                gameObject.transform.parent = this.containerObject.transform;
                gameObject.SetActive(false);
                list.Add(gameObject);
            } else
            {
                throw new UnityException("Cannot find prefab '" + gameObject.name + "'.");
            }
        }
        
        ///	Create a fixed numbers of children of a prefab. It's ensure that
        /// creating wll take place not in game time, but before it.
        private void createRepository(GameObject prefab, int count)
        {
            if (prefab == null)
            {
                throw new UnityException("Prefab is null.");
            }
            
            if (this.pool.ContainsKey(prefab.name))
            {
                throw new UnityException("Repository '" + prefab.name + "' is already defined.");
            }
            
            this.pool[prefab.name] = new List<GameObject>();
            // The extra instance becomes the template at index 0.
            for (int i = 0; i < count+1; ++i)
            {
                GameObject gameObject = (GameObject)GameObject.Instantiate(prefab);
                gameObject.name = prefab.name;
                this.poolObject(gameObject);
            }
        }
        
        ///	Display statistics about the PrefabPool
        public override string ToString()
        {
            string result = string.Empty;
            
            foreach (KeyValuePair<string, List<GameObject>> kvp in pool)
            {
                result += kvp.Key + " - " + kvp.Value.Count + "\n";
            }
            
            result += "--------\n" + this.pool.Count;

            return result;
        }
    }
    
    /// A two fields class for kwowing the number of instance that will be created at start
    [System.Serializable]
    public class ObjectPoolEntry
    {
        [SerializeField]
        public GameObject prefab;
        [SerializeField]
        public int count;

        public string name
        {
            get
            {
                return prefab.name;
            }
        }
    }
}
