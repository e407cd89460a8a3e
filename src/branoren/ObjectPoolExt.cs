/*
 * Keeps one list of inactive instances per prefab name under a single container, built once in
 * OnEnable from the serialized asset list. Index 0 of each list is the template: getObjectByName
 * hands out index 1, or clones the template when nothing else is left, and poolObject deactivates
 * an object and appends it to the list for its name. Awake must run before the static helpers.
 */
using UnityEngine;
using System.Collections.Generic;

namespace branoren
{
    [System.Serializable]
    public class ObjectPoolExt : MonoBehaviour
    {
        /// <summary>
        /// Created in the first OnEnable; lookups and pooling need it to exist.
        /// </summary>
        Dictionary<string, List<GameObject>> pool;
        protected GameObject containerObject;

        static ObjectPoolExt _instance;
        public static ObjectPoolExt instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                
                throw new UnityException("ObjectPoolExt instance is not initialized.");
            }
        }

        /// <summary>
        /// Read only in OnEnable, so edits after the pool is built add no repositories.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        List<ObjectPoolExtAsset> prefabAssetList = new List<ObjectPoolExtAsset>();

        //Awake is always called before any Start functions
        public void Awake()
        {
            if (_instance != null)
            {
                throw new UnityException ("ObjectPoolExt instance is already initialized.");
            }
            
            _instance = this;
        }

        public void OnEnable ()
        {
            // The pool is built once; enabling it again keeps the container and every instance
            // it tracks.
            if (containerObject != null) return;
            containerObject = new GameObject ("objectPool");
            pool = new Dictionary<string, List<GameObject>>();

            for (int i = 0; i < prefabAssetList.Count; ++i)
            {
                ObjectPoolExtAsset entry = prefabAssetList[i];
                createRepository(entry.prefab, entry.count);
            }
        }

        public void clearAssetList()
        {
            prefabAssetList.Clear();
        }

        public ObjectPoolExtAsset getAssetByIndex(int index)
        {
            return prefabAssetList[index];
        }

        public ObjectPoolExtAsset getAssetByName(string id)
        {
            for (int i = 0; i < prefabAssetList.Count; ++i)
            {
                ObjectPoolExtAsset asset = prefabAssetList[i];
                if (asset.name == id)
                {
                    return asset;
                }
            }
            
            throw new UnityException ("Cannot find " + id + " prefab asset.");
        }

        public int getAssetCount()
        {
            return prefabAssetList.Count;
        }

        public static GameObject getInstance(string objectType)
        {
            return instance.getObjectByName(objectType);
        }

        public GameObject getObjectByName(string objectName)
        {
            if (pool.ContainsKey(objectName)) {

                // A count of 1 means only the template remains. E.g. count 3 builds a list of 4;
                // three calls take pooled copies and the fourth clones the template.
                if (pool[objectName].Count > 1) {
                    GameObject gameObject = pool[objectName][1];
                    
                    // Removing index 1 shifts the rest forward, so objects come out in the order
                    // they were pooled.
                    pool[objectName].RemoveAt(1);
                    
                    gameObject.transform.parent = null;
                    gameObject.SetActive(true);
                    
                    return gameObject;

                } else {
                    GameObject prefab = pool[objectName][0];
                    GameObject gameObject = (GameObject) GameObject.Instantiate (prefab);
                    // Instantiate appends "(Clone)" to the name; it is reset to the key because
                    // poolObject finds the list by name.
                    gameObject.name = objectName;
                    gameObject.SetActive(true);
                    return gameObject;
                }
            } else {
                throw new UnityException ("Cannot find prefab '" + objectName + "'.");
            }
        }

        public static void poolInstance (GameObject gameObject)
        {
            instance.poolObject (gameObject);
        }

        public static void poolInstance (Transform transform)
        {
            instance.poolObject (transform.gameObject);
        }

        public static void poolInstanceFromResourses(string fileName, int count)
        {
            // A missing path or a non-GameObject yields null here, which createRepository rejects.
            GameObject prefab = Resources.Load (fileName) as GameObject;
            instance.createRepository (prefab, count);
        }
        
        /// <summary>
        /// Lists are found by the object's current name, so a renamed object or one already pooled
        /// throws.
        /// </summary>
        public void poolObject (GameObject gameObject)
        {
            if (pool.ContainsKey(gameObject.name))
            {
                List<GameObject> list = pool[gameObject.name];

                if (list.Contains(gameObject))
                {
                    throw new UnityException ("Object " + gameObject + " is already in pool.");
                }
                gameObject.SetActive(false);
                gameObject.transform.parent = containerObject.transform;
                list.Add (gameObject);
            } 
            else
            {
                throw new UnityException ("Cannot find prefab '" + gameObject.name + "'.");
            }
        }
        
        private void createRepository(GameObject prefab, int count)
        {
            if (prefab == null) {
                throw new UnityException ("Prefab is null.");
            }
            
            if (pool.ContainsKey(prefab.name)) {
                throw new UnityException ("Repository '" + prefab.name + "' is already defined.");
            }
            
            pool[prefab.name] = new List<GameObject>();

            // count + 1 instances are made; the extra one stays at index 0 as the template and is
            // never handed out.
            for (int i = 0; i < count+1; ++i)
            {
                GameObject gameObject = (GameObject) GameObject.Instantiate(prefab);
                gameObject.name = prefab.name;
                poolObject (gameObject);
            }
        }

        public override string ToString()
        {
            string result = string.Empty;
            
            // Counts include the template, so an empty repository shows 1; the last line is the
            // number of repositories.
            foreach (KeyValuePair<string, List<GameObject>> kvp in pool)
            {
                result += kvp.Key + " - " + kvp.Value.Count + "\n";
            }
            
            result += "--------\n" + pool.Count;

            return result;
        }
    }
}
