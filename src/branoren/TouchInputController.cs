/*
 * Turns a tap with the first touch into a click: a raycast from the main camera finds the object
 * when the touch begins and ends, and a click MouseEvent is dispatched only if both hit the same
 * transform with an enabled MonoBehaviourProxy. The phase is drawn as a label.
 */
using UnityEngine;

namespace branoren
{
    public class TouchInputController : MonoBehaviour {
        string touchString = "unknown";
        Transform _touchObject;
        
        public virtual void OnGUI()
        {
            GUI.Label(new Rect(10, 10, 400, 100), touchString);
        }
        
        public virtual void Update()
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch is read; other fingers are ignored.
                Touch t = Input.GetTouch(0);
                
                if (t.phase == TouchPhase.Began)
                {
                    touchString = "TouchPhase.Began";
                    _touchObject = null;

                    // Needs a camera tagged MainCamera and 3D colliders, since Physics.Raycast
                    // ignores 2D colliders.
                    Ray ray = Camera.main.ScreenPointToRay(t.position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        _touchObject = hit.transform;
                    }
                }

                if (t.phase == TouchPhase.Moved)
                {
                    if (t.deltaPosition.x > 1f)
                    {
                        if (t.deltaPosition.y > 1f)
                        {
                            touchString = "TouchPhase.Moved";
                        }
                    }
                }

                if (t.phase == TouchPhase.Ended)
                {
                    touchString = "TouchPhase.Ended";

                    Ray ray = Camera.main.ScreenPointToRay(t.position);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        // Sliding off the object before lifting the finger cancels the click.
                        if (_touchObject == hit.transform)
                        {
                            MonoBehaviourProxy mbp = _touchObject.GetComponent<MonoBehaviourProxy>();
                            
                            if (mbp)
                            {
                                if (mbp.mouseEnabled)
                                {
                                    if (mbp.willTrigger("click"))
                                    {
                                        mbp.dispatchEvent(new MouseEvent("click", t.position));
                                    }
                                }
                            }
                        }
                        // Cleared only when the end ray hits something; the next Began overwrites
                        // it anyway.
                        _touchObject = null;
                    }
                }
            }
        }
    }
}
