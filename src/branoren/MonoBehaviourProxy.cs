/*
 * Gives a GameObject shortcuts to its Transform, its Animator, Collider and SpriteRenderer, its
 * active flag and its sprite colour, on top of the dispatching it inherits. TouchInputController
 * dispatches clicks only to proxies whose mouseEnabled is true.
 */
using UnityEngine;

namespace branoren
{
    public class MonoBehaviourProxy : MonoBehaviourDispatcher
    {
        [SerializeField]
        int _orderInCollider;

        [SerializeField]
        [Tooltip("Specifies whether this object receives mouse messages.")]
        bool _mouseEnabled = true;

        public int orderInCollider {
            get {
                return _orderInCollider;
            }
            set {
                _orderInCollider = value;
            }
        }

        /// <summary>
        /// Looked up with GetComponent on every access and null when the component is missing.
        /// </summary>
        public Animator animator
        {
            get {
                return GetComponent<Animator>();
            }
        }

        public Collider collider {
            get {
                return GetComponent<Collider>();
            }
        }

        public SpriteRenderer spriteRenderer {
            get {
                return GetComponent<SpriteRenderer>();
            }
        }

        public bool mouseEnabled {
            get {
                return _mouseEnabled;
            }
            set {
                _mouseEnabled = value;
                // Iterating a Transform visits direct children only; each child proxy repeats this
                // in its own setter, so the flag reaches deeper proxies, but a child without a
                // proxy ends the spread for its subtree.
                foreach (Transform child in this.transform)
                {
                    MonoBehaviourProxy childProxy = child.GetComponent<MonoBehaviourProxy>();
                    
                    if (childProxy != null)
                    {
                        childProxy.mouseEnabled = value;
                    }
                }
            }
        }

        public bool objectEnabled
        {
            get
            {
                // activeSelf is this object's own flag, so it can be true while a parent is
                // inactive.
                return gameObject.activeSelf;
            }
            set
            {
                gameObject.SetActive(value);
            }
        }

        public MonoBehaviourProxy getChildByName(string name)
        {
            // Null both when no child has this name and when the child has no MonoBehaviourProxy.
            Transform child = transform.FindChild(name);

            if (child == null) {
                return null;
            }
            
            return child.GetComponent<MonoBehaviourProxy>();
        }

        public Transform getChildTransformByName(string name)
        {
            return transform.FindChild(name);
        }

        public float alpha {
            get {
                return spriteRenderer.color.a;
            }
            set {
                // Color is a struct, so the modified copy must be written back for the alpha to
                // change; a SpriteRenderer is required.
                Color color = spriteRenderer.color;
                color.a = value;
                spriteRenderer.color = color;
            }
        }

        public Color color {
            get {
                return spriteRenderer.color;
            }
            set {
                spriteRenderer.color = value;
            }
        }

        public Vector3 position {
            get {
                return this.transform.position;
            }
            set {
                this.transform.position = value;
            }
        }

        public Vector3 localPosition {
            get {
                return this.transform.localPosition;
            }
            set {
                this.transform.localPosition = value;
            }
        }

        public Quaternion rotation {
            get {
                return this.transform.rotation;
            }
            set {
                this.transform.rotation = value;
            }
        }

        public Quaternion localRotation {
            get {
                return this.transform.localRotation;
            }
            set {
                this.transform.localRotation = value;
            }
        }
    }
}
