/*
 * Moves one registered transform at a time so it follows the pointer in world space, easing toward
 * a target position each frame. A drag starts in one of three ways: by a raycast hit on mouse
 * down, by AddListenerWithIsDraggingByDefault, or by AddToCurrentlyDraggingObject. The last sets
 * isInAlwaysDrag, which skips the press and release handling, so that drag lasts until the
 * transform is removed. While the button is held inside the drag rect, Update refreshes the target
 * and records pointer speed in the static LastFrameShakeSpeed. The camera comes from SetCamera, or
 * the add methods fall back to Camera.main.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIDALIN
{
    // a center 2d touch drag manager, that can simplify, reuse the most of the code
    // for 2d dragging

    public class TouchDragManager : MonoBehaviour
    {
        #region  static singleton.
        private static TouchDragManager instance;
        #endregion
    
        #region public attribute
        /// <summary>
        /// Registered draggable transforms, kept without duplicates; Update does nothing while this
        /// list is empty.
        /// </summary>
        List<Transform> listOfListeners = new List<Transform>();
        /// <summary>
        /// -1 selects every layer, so the raycast is unfiltered until SetCamera is given a mask.
        /// </summary>
        public LayerMask layermaskFiltering=-1;
        private Camera uiCamera;
        public float LocalZPosition = 0f;
        float lastFrameShakeTimeStarted;
        public bool isInAlwaysDrag=false;
        /// <summary>
        /// Static, so it is shared across instances; it is reset to 0 whenever a drag ends.
        /// </summary>
        public static float LastFrameShakeSpeed=0;
        /// <summary>
        /// The point the dragged transform is eased toward each frame; it only changes while the
        /// button is held inside the drag rect.
        /// </summary>
        public Vector3 TargetOfObjectIfAlwaysDrag;
        public float ZDistance=0;
        #endregion

        #region private attribute
        bool someListenerExistToMove=false;
        Transform currentListenerTransform;
        /// <summary>
        /// Screen area, in normalized units, where the pointer may start or continue a drag; the
        /// default covers the whole screen.
        /// </summary>
        Rect drag2DRectNormalized = new Rect (0, 0, 1, 1);
        Vector2 LastMousePosition = new  Vector2 (-999, -999);
        #endregion

        #region  public internal attribute
        /// <summary>
        /// Used as Time.deltaTime * SpeedOfLerp, so at 60 fps the object closes about a third of
        /// its remaining gap each frame.
        /// </summary>
        public int SpeedOfLerp=20;

        public Camera UICamera {
            get {
                return uiCamera;
            }
        }
        public void SetCamera (Camera _camera)
        {
            uiCamera = _camera;
            layermaskFiltering = -1;
        }
        public void SetCamera (Camera _camera, LayerMask layerMask)
        {
            uiCamera = _camera;
            layermaskFiltering = layerMask;
        }
        #endregion
        
        
        public static TouchDragManager Instance { 
            get {
                if (  instance==null) {
                    instance = FindObjectOfType (typeof(TouchDragManager)) as TouchDragManager;
                    if (instance == null) {
                        // If no instance exists, a hidden object is created and kept across scene
                        // loads.
                        instance = new GameObject ("TouchDragManager").AddComponent<TouchDragManager> ();
                        DontDestroyOnLoad (instance.gameObject);
                        instance.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector;
                    }
                }

                return instance;
            }
        }


        /// <summary>
        /// Clears the list only; any drag in progress keeps its state, unlike in
        /// RemoveAllDragListeners.
        /// </summary>
        public void Empty ()
        {
            listOfListeners.Clear ();
        }

        public void RemoveAllDragListeners ()
        {
            Empty ();
            currentListenerTransform = null;
            someListenerExistToMove = false;
            isInAlwaysDrag = false;
            LastFrameShakeSpeed=0;
        }

        public void AddListener (Transform transform)
        {
            if (!instance.UICamera) {
                Debug.Log ("UI Camera not assigned. Using Camera.main Instead. Use TouchDragManager.Instance.SetCamera(Camera c) to set camera");
                instance.uiCamera = Camera.main;
            }
            if (!listOfListeners.Contains (transform)) {
                listOfListeners.Add (transform);
                // Registering a new transform switches off always-drag mode; re-adding an existing
                // one leaves the mode as it is.
                isInAlwaysDrag = false;
            }
        }

        public void AddListenerWithIsDraggingByDefault(Transform t)
        {
            if (!instance.UICamera) {
                Debug.Log ("UI Camera not assigned. Using Camera.main Instead. Use TouchDragManager.Instance.SetCamera(Camera c) to set camera");
                instance.uiCamera =  Camera.main;
            } 

            // AddListener clears isInAlwaysDrag, so this drag ends on the next button release like
            // a normal one.
            AddListener (t);
            currentListenerTransform = t;
            someListenerExistToMove = true;
            isInAlwaysDrag = false;

            // The current position becomes the target, so the object does not jump before the
            // pointer moves.
            LocalZPosition = currentListenerTransform.position.z;
            TargetOfObjectIfAlwaysDrag = currentListenerTransform.position;
            LastMousePosition = Input.mousePosition;
            lastFrameShakeTimeStarted=Time.time;
        }

        public void AddToCurrentlyDraggingObject(Transform t)
        {
            if (!instance.UICamera) {
                Debug.Log ("UI Camera not assigned. Using Camera.main Instead. Use TouchDragManager.Instance.SetCamera(Camera c) to set camera");
                instance.uiCamera =  Camera.main;
            } 
            if (!listOfListeners.Contains (t)) {
                listOfListeners.Add (t);
            }
            // Set after the add so the release check in Update is skipped; only RemoveListener,
            // RemoveAllDragListeners or a new AddListener ends this drag.
            isInAlwaysDrag = true;
            currentListenerTransform = t;
            someListenerExistToMove = true;

            LocalZPosition = currentListenerTransform.position.z;
            TargetOfObjectIfAlwaysDrag=currentListenerTransform.position;

            LastMousePosition =  Input.mousePosition; 
            lastFrameShakeTimeStarted=Time.time;
        }


        public void RemoveListener (Transform transform)
        {
            if (listOfListeners.Contains (transform)) {
                // Removing the transform being dragged also ends the drag.
                if (currentListenerTransform && transform == currentListenerTransform) {
                    currentListenerTransform = null;
                    someListenerExistToMove = false;
                    isInAlwaysDrag = false;
                    LastFrameShakeSpeed=0;
                }
                listOfListeners.Remove (transform);
            }
        }


        public Rect Drag2DRectNormalized {
            get {
                return drag2DRectNormalized;
            }
            set {
                drag2DRectNormalized = value;
                // Only width and height are checked; a rect offset past 1 on x or y is accepted
                // silently.
                if (drag2DRectNormalized.width > 1 || drag2DRectNormalized.height > 1) {
                    Debug.LogError ("Drag2DRectNormalized must be normalized!!!");
                }
            }
        }
        public bool isInDragRect (Vector2 mousPos)
        {
            // The pixel position is scaled by the UI factors into the same space as
            // drag2DRectNormalized before the containment test.
            mousPos.x = mousPos.x * UI.inverseScreenWidth;
            mousPos.y = mousPos.y * UI.inverseScreenHeight;
            if (drag2DRectNormalized.Contains (mousPos)) {
                return true;
            }
            return false;
     
        }

        void ProcessShakeSpeed ()
        {
            Vector2 CurrentMousePosition = Input.mousePosition;
            float thisFrameTimeEnded = Time.time;
            Vector2 difference = CurrentMousePosition - LastMousePosition;
            // The absolute x and y moves, each scaled by the UI factors, are summed, multiplied by
            // 10 and divided by the seconds elapsed; for example, scaled moves of 0.05 and 0.02
            // over 0.1 s give 7.
            LastFrameShakeSpeed = (Mathf.Abs (difference.x) * UI.inverseScreenWidth + Mathf.Abs (difference.y) * UI.inverseScreenHeight) * 10 / (thisFrameTimeEnded - lastFrameShakeTimeStarted);
            LastMousePosition = CurrentMousePosition;
            lastFrameShakeTimeStarted = thisFrameTimeEnded;
        }
        public void Update ()
        {
            // A second touch pauses everything, including the easing of the current object.
            if (listOfListeners.Count == 0 || Input.touchCount > 1) {
                return;
            }

            if (!isInAlwaysDrag) {
                bool isMouseReleased = InputX.GetMouseButtonUp (0);
                // Release ends a normal drag at once, and the object stays wherever the easing
                // last left it.
                if (someListenerExistToMove && isMouseReleased) {
                    someListenerExistToMove = false;
                    currentListenerTransform = null;
                    LastFrameShakeSpeed=0;
                    return;
                }

                bool isMouseDown = InputX.GetMouseButtonDown (0);
                // A press starts a drag only inside the rect and only if the ray, up to 1000 units
                // and filtered by the mask, hits a registered transform; the method returns either
                // way, so movement begins on a later frame.
                if (!someListenerExistToMove && isMouseDown) {
                    Vector3 mousePosition = Input.mousePosition;
                    if (!isInDragRect (mousePosition)) {
                        return;
                    }
                    RaycastHit hit;
                    Ray ray = uiCamera.ScreenPointToRay (mousePosition);
                    if (Physics.Raycast (ray, out hit, 1000, layermaskFiltering)) {

                        Transform TargetTransform = hit.transform;
                        if (listOfListeners.Contains (TargetTransform)) {
                            currentListenerTransform = TargetTransform;
                            someListenerExistToMove = true;
                            LocalZPosition = (currentListenerTransform.position).z;
                            LastMousePosition = mousePosition;
                            lastFrameShakeTimeStarted =Time.time;
                        }
                    }
                    return;
                }
            }

            if (someListenerExistToMove && InputX.GetMouseButton (0)) {
                Vector3 mousePosition = Input.mousePosition;
                // Outside the rect the method returns before easing, so the object stops where it
                // is.
                if (!isInDragRect (mousePosition)) {
                    return;
                } 
                Vector3 currentMousepos = uiCamera.ScreenToWorldPoint (mousePosition);

                // The z component is replaced with the depth taken when the drag began, so the
                // object keeps its depth.
                currentMousepos.z = LocalZPosition;
                TargetOfObjectIfAlwaysDrag=currentMousepos;
                ProcessShakeSpeed ();
            }

            // Easing runs every frame while a transform is current, even after the button is
            // lifted in always-drag mode, so the object settles onto its last target.
            if (currentListenerTransform) {
               currentListenerTransform.position=Vector3.Lerp(currentListenerTransform.position,TargetOfObjectIfAlwaysDrag,Time.deltaTime*SpeedOfLerp);
            }

        }

    }
    
    
}
