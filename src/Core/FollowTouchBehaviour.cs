/*
 * Moves this object to the world position of one touch, chosen by fingerId, and shows its renderer
 * while that touch is held. Start builds an InputController, sets HandleTouches as its handler
 * before calling Register, and so subscribes to InputAdapter.instance, which must already exist
 * then. OnDestroy unsubscribes again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core {
    /// <summary>
    /// Описание того, как игровой объект
    /// следует за реальным нажатием
    /// </summary>
    public class FollowTouchBehaviour : MonoBehaviour {

        /// <summary>
        /// Inspector values 0 and 1 match the finger ids of InputAdapter's two mouse-driven
        /// touches.
        /// </summary>
        [Range(0, 1), Tooltip("TouchId to follow")]
        [Header("TouchId")]
        public int fingerId = default(int);

        private InputController _input = null;

        private void Start() {
            Debug.Log("FollowTouchController");

            _input = new InputController();
            _input.touchHandler = HandleTouches;
            _input.Register();
        }

        private void OnDestroy() {
            _input.Unregister();
        }

        private void HandleTouches(TouchInfo modifiedTouch,
                                   List<TouchInfo> touches) {
            int key = fingerId;
            // touches is the adapter's full list, so every call looks for this object's own
            // finger, whichever touch changed.
            var myTouch = touches.Find(t => t.fingerId == key);
            if (myTouch == null) { return; } // такого тача нет

            Debug.Log("Touch id=" + myTouch.fingerId + "; pos" + myTouch.position + "; myId=" + fingerId);

            switch (myTouch.phase) {
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // Ended and Canceled hide the renderer but leave the position where it was.
                    gameObject.GetComponent<Renderer>().enabled = false;
                    break;

                case TouchPhase.Began:
                    gameObject.GetComponent<Renderer>().enabled = true;

                    // следуем за касанием
                    {
                        // The Vector2 becomes a Vector3 with z 0, and the result's z is then set
                        // to 0 so the object stays on the z=0 plane.
                        var p = Camera.main.ScreenToWorldPoint(myTouch.position);
                        p.z = 0;

                        transform.position = p;
                        Debug.Log("transform.position = " + transform.position);
                    }
                    break;
                
                // Moved and Stationary repeat the positioning from Began but leave the renderer's
                // state unchanged.
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    // следуем за касанием
                    {
                        var p = Camera.main.ScreenToWorldPoint(myTouch.position);
                        p.z = 0;

                        transform.position = p;
                        Debug.Log("transform.position = " + transform.position);
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
