namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;

    //======================================================================
    // Classes
    //======================================================================

    /// <summary>
    /// The manual for setting up the MoreApps view. Should be dropped into
    /// the scene.
    /// </summary>
    public class MoreAppsManager : MonoBehaviour
    {
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public UIPanel verticalScrollPanel;
        public MoreAppsView moreAppsView;

        public HeroView heroView;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        private bool hasCreatedView = false;

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Make sure the more apps view is pulled.
        /// </summary>
        private void Start()
        {
            // make sure the view is pulled
            moreAppsView.PullImmediate();
        }

        /// <summary>
        /// Create the hero banner and app list is the data has downloaded and add
        /// banner sections, app list sections, and square banner sections. After all
        /// views have been created memset allViewsHaveBeenCreated to fix issues
        /// with aligning views.
        /// </summary>
        private void Update()
        {
            // Sections are built exactly once, on the first frame after the download finishes;
            // later frames skip this block.
            if (hasCreatedView == false)
            {
                if (CrossPromoData.instance.dataHasDownloaded)
                {
                    // The flag is set before building so an exception part-way through does not
                    // make every later frame retry and duplicate sections.
                    hasCreatedView = true;

                    heroView.SetSectionData(CrossPromoData.instance.heroSection);
                    foreach (var app in CrossPromoData.instance.heroSection.apps)
                    {
                        heroView.AddApp(app);
                    }

                    foreach (var section in CrossPromoData.instance.appSections)
                    {
                        // Sections whose type has no case here are silently skipped and take no
                        // vertical space.
                        switch (section.type)
                        {
                            case SectionData.Type.AppListWithBanner:
                                moreAppsView.AddBannerWithAppsSection(section);
                                break;
                            case SectionData.Type.AppList:
                                moreAppsView.AddAppListSection(section);
                                break;
                            case SectionData.Type.SquareBanners:
                                moreAppsView.AddSquareBannerSection(section);
                                break;
                            case SectionData.Type.RectangleBanners:
                                moreAppsView.AddRectangleBannerSection(section);
                                break;
                        }
                    }

                    // The button image URL doubles as the button's name in analytics events.
                    moreAppsView.moreAppsButtonName = CrossPromoData.instance.moreAppsButtonData.imageURL;
                    // Set last so MoreAppsView only disables its top bar and scroll view after
                    // every section exists.
                    moreAppsView.allViewsHaveBeenCreated = true;
                }
            }
            
            // these are added for testing
            if (Input.GetKeyDown(KeyCode.M))
            {
                // The M and N keys open and close the menu in any build, without the
                // Settings.USE_KEYBOARD_TESTING check used by the pop-ups.
                moreAppsView.Push();
            }
            else if (Input.GetKeyDown(KeyCode.N))
            {
                moreAppsView.Pull();
            }
        }
    }
}
