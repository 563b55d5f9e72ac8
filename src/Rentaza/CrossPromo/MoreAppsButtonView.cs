/*
 * Places a corner-anchored button off screen, slides it in once its icon image has arrived, and
 * slides it back out when asked. Start computes a pushed (visible) and a pulled (hidden) local
 * position from the screen aspect ratio and the chosen anchor, then parks the object at the pulled
 * one. Update polls the shared CrossPromoData each frame until the button image exists, then sets
 * the icon, logs analytics and pushes the button if more apps are enabled. Push and Pull use
 * iTween moves named "Push" and "Pull", so each can stop the other. The static wrappers reach a
 * scene instance found lazily.
 */
namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;
    using System;

    //======================================================================
    // Classes
    //======================================================================

    /// <summary>
    /// A view for the UI that triggers the more apps menu.
    /// </summary>
    public class MoreAppsButtonView : MonoBehaviour
    {
        //----------------------------------------------------------------------
        // Enums
        //----------------------------------------------------------------------

        /// <summary>
        /// Defines which corners of the screen the more apps button can be anchored
        /// to.
        /// </summary>
        public enum Anchor
        {
            BottomLeft,
            BottomRight,
            TopLeft,
            TopRight
        }

        //----------------------------------------------------------------------
        // Static Variables
        //----------------------------------------------------------------------

        private static MoreAppsButtonView _instance;

        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public Anchor anchor;

        public UITexture iconTexture;
        public UITexture backgroundTexture;

        /// <summary>
        /// Height of the pushed position above the bottom edge (-768) for the bottom anchors,
        /// scaled by localScale.y; at scale 1 and the default 165, y is -603.
        /// </summary>
        public float bottomAdjustment = 165f;

        /// <summary>
        /// Set only in Update, once the image is placed and showMoreApps is true; PushFromExternal
        /// does nothing until then.
        /// </summary>
        [NonSerialized]
        public bool dataHasLoaded;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        private Vector3 pulledPosition;
        /// <summary>
        /// Set by Pull and not reset anywhere in this class, so after the first Pull the private
        /// Push no longer moves the button.
        /// </summary>
        private bool hasBeenPulled = false;

        /// <summary>
        /// Holds only the callback of the latest Pull; a new Pull replaces any earlier one before
        /// it runs.
        /// </summary>
        private System.Action onPullComplete = null;

        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        public static MoreAppsButtonView instance
        {
            get
            {
                // FindObjectOfType gives null when no such view is in the scene, which is why the
                // static wrappers check for null.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<MoreAppsButtonView>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Stays at its default of Vector3.zero until MoveToAnchorPosition runs in Start.
        /// </summary>
        public Vector3 pushedPosition { get; private set; }

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Move to the correct anchor position.
        /// </summary>
        private void Start()
        {
            MoveToAnchorPosition();
        }

        /// <summary>
        /// Check to see if the button icon has been placed yet.
        /// </summary>
        private void Update()
        {
            // The placed flag lives on the shared data object, so the icon is set and the shown
            // event is logged once for that data rather than once per frame.
            if (CrossPromoData.instance.moreAppsButtonData.imageHasBeenPlaced == false)
            {
                if (CrossPromoData.instance.moreAppsButtonData.imageTexture != null)
                {
                    CrossPromoData.instance.moreAppsButtonData.imageHasBeenPlaced = true;
                    iconTexture.mainTexture = CrossPromoData.instance.moreAppsButtonData.imageTexture;
                    Analytics.MoreAppsButtonShown();
                    // When more apps are off, the button stays at its pulled position and
                    // dataHasLoaded stays false.
                    if (CrossPromoData.instance.showMoreApps)
                    {
                        dataHasLoaded = true;
                        Push();
                    }
                }
            }
        }

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Trigger the button tray to come into view.
        /// </summary>
        private void Push()
        {
            if (hasBeenPulled == false)
            {
                // Stops a running pull so two MoveTo tweens do not drive the same object at once.
                iTween.StopByName(gameObject, "Pull");
                iTween.MoveTo(
                    gameObject,
                    iTween.Hash(
                        "position", pushedPosition,
                        "islocal", true,
                        "easetype", iTween.EaseType.linear,
                        "time", 0.5f,
                        "name", "Push"));
            }
        }

        /// <summary>
        /// Trigger the button tray to go out of view.
        /// </summary>
        /// <param name="callback">A function to call when the pull tween is complete</param>
        public void Pull(System.Action callback = null)
        {
            iTween.StopByName(gameObject, "Push");
            // iTween's oncomplete sends "OnPullComplete" to this game object when the tween ends,
            // and that method runs this stored callback.
            onPullComplete = callback;
            hasBeenPulled = true;
            iTween.MoveTo(
                gameObject,
                iTween.Hash(
                    "position", pulledPosition,
                    "islocal", true,
                    "easetype", iTween.EaseType.linear,
                    "time", 0.5f,
                    "oncomplete", "OnPullComplete",
                    "name", "Pull"));
        }

        /// <summary>
        /// Trigger the button to come out of screen.
        /// </summary>
        public static void PullInstance(System.Action callback = null)
        {
            if (instance != null)
            {
                instance.Pull(callback);
            }
        }

        /// <summary>
        /// Call push from an exernal source.
        /// </summary>
        public void PushFromExternal()
        {
            // Unlike Push, this ignores hasBeenPulled, so it can bring the button back after a
            // Pull.
            if (dataHasLoaded == false)
            {
                return;
            }
            iTween.MoveTo(
                gameObject,
                iTween.Hash(
                    "position", pushedPosition,
                    "islocal", true,
                    "easetype", iTween.EaseType.linear,
                    "time", 0.5f,
                    "name", "Push"));
        }

        /// <summary>
        /// Call push from an external source.
        /// </summary>
        public static void PushInstanceFromExternal()
        {
            if (instance != null)
            {
                instance.PushFromExternal();
            }
        }
        
        //----------------------------------------------------------------------
        // Private Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Move the view to the correct anchor position.
        /// </summary>
        private void MoveToAnchorPosition()
        {
            // The layout treats the screen as 1536 units tall (top at 768, bottom at -768);
            // screenWidth holds half the matching width, e.g. 1536 * 4/3 * 0.5 = 1024 on a 4:3
            // screen.
            float screenRatio = (float)Screen.width / (float)Screen.height;
            float screenWidth = 1536f * screenRatio * 0.5f;
            
            // Insets from the side and top edges, scaled with the object. On a 4:3 screen at scale
            // 1, BottomLeft gives pushed (-849, -603) and pulled (-1199, -953).
            float xOffset = 175 * transform.localScale.x;
            float yOffset = 208 * transform.localScale.y;
            
            switch (anchor)
            {
                case Anchor.BottomLeft:
                    pushedPosition = new Vector3(-screenWidth + xOffset, -768f + bottomAdjustment * transform.localScale.y, 0f);
                    // Each pulled position is the pushed one moved 350 units on both axes away
                    // from the screen centre, toward its corner.
                    pulledPosition = pushedPosition + new Vector3(-350f, -350f, 0f);
                    break;
                case Anchor.BottomRight:
                    pushedPosition = new Vector3(screenWidth - xOffset, -768f + bottomAdjustment * transform.localScale.y, 0f);
                    pulledPosition = pushedPosition + new Vector3(350f, -350f, 0f);
                    break;
                case Anchor.TopLeft:
                    pushedPosition = new Vector3(-screenWidth + xOffset, 768f - yOffset, 0f);
                    pulledPosition = pushedPosition + new Vector3(-350f, 350f, 0f);
                    break;
                case Anchor.TopRight:
                    pushedPosition = new Vector3(screenWidth - xOffset, 768f - yOffset, 0f);
                    pulledPosition = pushedPosition + new Vector3(350f, 350f, 0f);
                    break;
            }

            // Starting at the pulled position keeps the button hidden until Update or
            // PushFromExternal pushes it in.
            transform.localPosition = pulledPosition;
        }

        /// <summary>
        /// Privatly called when the pull tween is done.
        /// </summary>
        private void OnPullComplete()
        {
            // The check is needed because Pull's callback parameter defaults to null.
            if (onPullComplete != null)
            {
                onPullComplete();
            }
        }
    }
}
