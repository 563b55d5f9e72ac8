namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;
    using System.Collections;

    //======================================================================
    // Classes
    //======================================================================

    /// <summary>
    /// A manager for the setup and Push/Pull functionality of the more apps menu.
    /// </summary>
    public class MoreAppsView : MonoBehaviour
    {
        //----------------------------------------------------------------------
        // Delegates
        //----------------------------------------------------------------------

        public delegate void OnChangedStateHandler();

        //----------------------------------------------------------------------
        // Enums
        //----------------------------------------------------------------------

        /// <summary>
        /// A an enum to store the current state of the more apps menu.
        /// </summary>
        public enum State
        {
            Pushed,
            IsPushing,
            Pulled,
            IsPulling
        }

        //----------------------------------------------------------------------
        // Static Variables
        //----------------------------------------------------------------------

        private static MoreAppsView _instance;

        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public OnChangedStateHandler OnPush;
        public OnChangedStateHandler OnPull;

        public UIWidget widget;
        public State state;

        public UIScrollView verticalScrollView;

        // the game objects to disable to help improve performance
        public GameObject topBarObject;
        public GameObject verticalScrollObject;

        // parent object for all the sections
        public GameObject sectionParent;

        // section prefabs
        public GameObject bannerWithAppsSectionPrefab;
        public GameObject appListSectionPrefab;
        public GameObject squareBannerSectionPrefab;
        public GameObject rectangleBannerSectionPrefab;

        // used to align the views after image dimensions have been changed
        public bool allViewsHaveBeenCreated = false;

        // the name of the more apps button for analytics
        public string moreAppsButtonName;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        private Vector3 pushedPosition = Vector3.zero;
        /// <summary>
        /// Far enough below the 1536-unit-tall layout to keep the menu fully off screen.
        /// </summary>
        private Vector3 pulledPosition = new Vector3(0f, -4000f, 0f);

        private int currentIndex = 0;
        /// <summary>
        /// Y position of the next section; each Add method moves it down by that section's height,
        /// so sections stack in the order added.
        /// </summary>
        private float sectionYPosition = 140;

        private float screenWidth = 0f;

        // used to control disabling or hiding the ui when not in use to improve performance
        private bool disableViewWhileNotInUse = true;
        private bool hasDisabledBeforeFirstPush = false;

        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        public static MoreAppsView instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<MoreAppsView>();
                }
                return _instance;
            }
        }

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Calculate the screen width for image scaling and dimensions and subtly update
        /// the panel for the scroll view to help with screen ratios that aren't covered by
        /// the UI root.
        /// </summary>
        private void Awake()
        {
            // 1536 times the aspect ratio gives the visible width in layout units, plus 4 units of
            // padding; at 16:9 that is 1536 * 1.778 + 4, about 2735.
            screenWidth = 1536f * (float)Screen.width / (float)Screen.height + 4;

            // 1 pixel padding to mask out bad quads on some devices
            widget.SetRect(0f, 0f, (int)screenWidth + 4, 1536f);
            transform.localPosition = Vector3.zero;
        }


        /// <summary>
        /// Disable the top bar and vertical scroll view after the issue has been aligned
        /// to help improve overall performance.
        /// </summary>
        private void Update()
        {
            if (disableViewWhileNotInUse)
            {
                // Runs once: the top bar and scroll view stay active until every section has been
                // built and aligned, then are hidden until the first Push.
                if (hasDisabledBeforeFirstPush == false)
                {
                    if (allViewsHaveBeenCreated)
                    {
                        hasDisabledBeforeFirstPush = true;

                        topBarObject.SetActive(false);
                        verticalScrollObject.SetActive(false);
                    }
                }
            }
        }

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Start pushing the view into the view. Also into the corresponding
        /// keypoints that could interrupt the tween so this should really be called
        /// with message sending instead of calling direct functions between classes.
        /// </summary>
        public void Push()
        {
            // Calls made while pushing, pulling or already pushed do nothing.
            if (state == State.Pulled)
            {
                if (OnPush != null)
                {
                    OnPush();
                }

                if (ControllerSettingsPanel.instance != null)
                {
                    ControllerSettingsPanel.instance.Hide(true);
                }

                SwitchPlayButton.HideInstance();

                // The state becomes IsPushing before the tween starts, so a Pull during the
                // animation is ignored.
                state = State.IsPushing;

                Analytics.MoreAppsOpened(moreAppsButtonName);

                if (disableViewWhileNotInUse)
                {
                    // Re-enabled before the tween so the content is visible while it slides in.
                    topBarObject.SetActive(true);
                    verticalScrollObject.SetActive(true);
                }
                StartCoroutine(PushTween());
            }
        }

        /// <summary>
        /// A static wrapper for push.
        /// </summary>
        public static void PushInstance()
        {
            if (instance != null)
            {
                instance.Push();
            }
        }

        /// <summary>
        /// Animate pushing.
        /// </summary>
        /// <returns></returns>
        private IEnumerator PushTween()
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", pushedPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
            // The wait is 0.1s longer than the 0.5s tween so the Pushed state is set only after
            // the movement has finished.
            yield return new WaitForSeconds(0.6f);
            state = State.Pushed;
        }

        /// <summary>
        /// Start pulling the view from the view. Also into the corresponding
        /// keypoints that could interrupt the tween so this should really be called
        /// with message sending instead of calling direct functions between classes.
        /// </summary>
        public void Pull()
        {
            if (state == State.Pushed)
            {
                if (OnPull != null)
                {
                    OnPull();
                }

                if (ControllerSettingsPanel.instance != null)
                {
                    ControllerSettingsPanel.instance.Show(true);
                }

                // The play button comes back only when no settings panel exists or its panel is
                // closed.
                if (ControllerSettingsPanel.instance == null || !ControllerSettingsPanel.instance.settingsPanelIsOpen)
                {
                    SwitchPlayButton.ShowInstance();
                }

                state = State.IsPulling;

                Analytics.MoreAppsClosed();

                StartCoroutine(PullTween());
            }
        }

        /// <summary>
        /// A static wrapper for pull.
        /// </summary>
        public static void PullInstance()
        {
            if (instance != null)
            {
                instance.Pull();
            }
        }

        /// <summary>
        /// Animate pulling.
        /// </summary>
        /// <returns></returns>
        private IEnumerator PullTween()
        {
            iTween.MoveTo(gameObject, iTween.Hash("position", pulledPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));
            // Waits 1s, well past the 0.5s tween, so the scroll reset happens while the menu is
            // already off screen.
            yield return new WaitForSeconds(1f);

            verticalScrollView.ResetPosition();

            if (disableViewWhileNotInUse)
            {
                // Disabled again off screen until the next Push.
                topBarObject.SetActive(false);
                verticalScrollObject.SetActive(false);
            }
            state = State.Pulled;
        }

        /// <summary>
        /// Pulls the scene without running tweens. Used internally by manager
        /// to make sure things are aligned.
        /// </summary>
        public void PullImmediate()
        {
            // Sets the state directly with no callbacks or analytics, so a Push can follow right
            // away.
            state = State.Pulled;
            transform.localPosition = pulledPosition;
            verticalScrollView.ResetPosition();
        }

        /// <summary>
        /// Add a banner section with app icons
        /// </summary>
        /// <param name="theSection">The data for the section</param>
        public void AddBannerWithAppsSection(SectionData theSection)
        {
            GameObject sectionView = NGUITools.AddChild(sectionParent, bannerWithAppsSectionPrefab);
            BannerWithAppsSectionView bannerWithAppsSectionView = sectionView.GetComponent<BannerWithAppsSectionView>();
            bannerWithAppsSectionView.verticalScrollView = verticalScrollView;
            bannerWithAppsSectionView.bannerDragScrollView.scrollView = verticalScrollView;
            bannerWithAppsSectionView.SetWidth(screenWidth);
            bannerWithAppsSectionView.SetSectionData(theSection);
            bannerWithAppsSectionView.SetTitle(theSection.title);
            bannerWithAppsSectionView.SetIndex(currentIndex);

            sectionView.transform.localPosition = new Vector3(0f, sectionYPosition, 0f);
            // A banner-with-apps section takes 760 units; the other section types take 560.
            sectionYPosition -= 760f;

            currentIndex++;

            // Apps are added after the section is positioned, and only this section type receives
            // its apps here.
            foreach (var app in theSection.apps)
            {
                bannerWithAppsSectionView.AddApp(app);
            }
        }

        /// <summary>
        /// Add a app list section
        /// </summary>
        /// <param name="theSection">The data for the section</param>
        public void AddAppListSection(SectionData theSection)
        {
            GameObject sectionView = NGUITools.AddChild(sectionParent, appListSectionPrefab);
            AppListSectionView appListSectionView = sectionView.GetComponent<AppListSectionView>();

            appListSectionView.SetWidth(screenWidth);
            appListSectionView.SetSectionData(theSection);
            appListSectionView.SetIndex(currentIndex);

            sectionView.transform.localPosition = new Vector3(0f, sectionYPosition, 0f);
            sectionYPosition -= 560f;

            currentIndex++;
        }

        /// <summary>
        /// Add a square banner section
        /// </summary>
        /// <param name="theSection">The data for the section</param>
        public void AddSquareBannerSection(SectionData theSection)
        {
            GameObject sectionView = NGUITools.AddChild(sectionParent, squareBannerSectionPrefab);
            BannerSectionView bannerSectionView = sectionView.GetComponent<BannerSectionView>();

            bannerSectionView.SetWidth(screenWidth);
            bannerSectionView.SetSectionData(theSection);
            bannerSectionView.SetIndex(currentIndex);

            sectionView.transform.localPosition = new Vector3(0f, sectionYPosition, 0f);
            sectionYPosition -= 560f;

            currentIndex++;
        }

        /// <summary>
        /// Add a rectangle banner section
        /// </summary>
        /// <param name="theSection">The data for the section</param>
        public void AddRectangleBannerSection(SectionData theSection)
        {
            GameObject sectionView = NGUITools.AddChild(sectionParent, rectangleBannerSectionPrefab);
            BannerSectionView rectangleBannerSectionView = sectionView.GetComponent<BannerSectionView>();

            rectangleBannerSectionView.SetWidth(screenWidth);
            rectangleBannerSectionView.SetSectionData(theSection);
            rectangleBannerSectionView.SetIndex(currentIndex);

            sectionView.transform.localPosition = new Vector3(0f, sectionYPosition, 0f);
            sectionYPosition -= 560f;

            currentIndex++;
        }
    }
}
