/*
 * Wraps PlayerPrefs with typed getters that return a caller-supplied default when a key is
 * missing.
 */
using UnityEngine;

namespace branoren
{
    /// <summary>
    /// PlayerPrefs
    /// </summary>
    public class SharedObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SharedObject ()
        {
        }

        public bool hasValue(string id)
        {
            return PlayerPrefs.HasKey(id);
        }

        public void setBool(string id, bool value)
        {
            // Stored as the ints 1 and 0, since PlayerPrefs has no boolean type.
            PlayerPrefs.SetInt(id, (value) ? 1 : 0);
        }

        public bool getBool(string id, bool defaultValue = false)
        {
            // Any stored value above 0 reads as true; a missing key goes through the same
            // conversion, e.g. default true becomes 1 and then true.
            return (getInt(id, (defaultValue) ? 1 : 0) > 0) ? true : false;
        }

        public void setInt(string id, int value)
        {
            PlayerPrefs.SetInt(id, value);
        }
        
        public int getInt(string id, int defaultValue = 0)
        {
            // HasKey is checked first so a missing key returns the caller's default.
            if (PlayerPrefs.HasKey(id))
            {
                return PlayerPrefs.GetInt(id);
            }

            return defaultValue;
        }

        public void setFloat(string id, float value)
        {
            PlayerPrefs.SetFloat(id, value);
        }
        
        public float getFloat(string id, float defaultValue = 0)
        {
            if (PlayerPrefs.HasKey(id))
            {
                return PlayerPrefs.GetFloat(id);
            }
            
            return defaultValue;
        }

        public void setString(string id, string value)
        {
            PlayerPrefs.SetString(id, value);
        }
        
        public string getString(string id, string defaultValue = "")
        {
            if (PlayerPrefs.HasKey(id))
            {
                return PlayerPrefs.GetString(id);
            }
            
            return defaultValue;
        }
    }
}
