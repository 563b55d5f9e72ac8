namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;
    using System.Collections.Generic;

    //======================================================================
    // Classes
    //======================================================================

    /// <summary>
    /// A section with a titled banner above a row of app icons with their names, spread evenly
    /// across the section's width. The more apps view adds its apps. Dragging on the banner or an
    /// icon scrolls the more apps menu.
    /// </summary>
    public class BannerWithAppsSectionView : SectionView
    {
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public UIScrollView verticalScrollView;
        // on the banner, so dragging it scrolls the vertical scroll view
        public UIDragScrollView bannerDragScrollView;
        public UILabel titleLabel;

        // the icon prefab: a UITexture and a UILabel for the name (themselves or children), with
        // ButtonActions on its root
        public GameObject appPrefab;
        // parent object for the icons
        public GameObject appParent;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        private float width;

        private List<AppData> apps = new List<AppData>();
        private List<GameObject> appViews = new List<GameObject>();
        private List<UITexture> appTextures = new List<UITexture>();

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Place each icon once the texture downloader has loaded it.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < apps.Count; i++)
            {
                if (apps[i].imageHasBeenPlaced == false && apps[i].imageTexture != null)
                {
                    apps[i].imageHasBeenPlaced = true;
                    appTextures[i].mainTexture = apps[i].imageTexture;
                }
            }
        }

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Sets the section's width (the screen's) and spreads the icons across it.
        /// </summary>
        /// <param name="theWidth">The width in layout units</param>
        public void SetWidth(float theWidth)
        {
            width = theWidth;

            if (topBarSprite != null)
            {
                topBarSprite.width = (int)theWidth;
            }

            Reposition();
        }

        /// <summary>
        /// Sets the text of the banner's title.
        /// </summary>
        /// <param name="theTitle">The title</param>
        public void SetTitle(string theTitle)
        {
            titleLabel.text = theTitle;
        }

        /// <summary>
        /// Adds an icon for the app; disabled apps are not shown.
        /// </summary>
        /// <param name="appData">The app</param>
        public override void AddApp(AppData appData)
        {
            if (appData.enabled == false)
            {
                return;
            }

            GameObject appView = NGUITools.AddChild(appParent, appPrefab);

            ButtonActions buttonActions = appView.GetComponent<ButtonActions>();
            buttonActions.url = appData.linkURL;
            buttonActions.analyticsType = ButtonActions.AnalyticsType.LogMoreAppsClick;
            buttonActions.imageName = appData.imageURL;
            buttonActions.sectionName = sectionData.title;
            buttonActions.appName = appData.displayName;

            // an icon with a drag scroll view also scrolls the menu
            UIDragScrollView dragScrollView = appView.GetComponent<UIDragScrollView>();
            if (dragScrollView != null)
            {
                dragScrollView.scrollView = verticalScrollView;
            }

            UILabel nameLabel = appView.GetComponentInChildren<UILabel>();
            if (nameLabel != null)
            {
                nameLabel.text = appData.displayName;
            }

            apps.Add(appData);
            appViews.Add(appView);
            appTextures.Add(appView.GetComponentInChildren<UITexture>());

            Reposition();
        }

        //----------------------------------------------------------------------
        // Private Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Centres each icon in an equal share of the width.
        /// </summary>
        private void Reposition()
        {
            for (int i = 0; i < appViews.Count; i++)
            {
                float x = -width * 0.5f + width * (i + 0.5f) / appViews.Count;
                appViews[i].transform.localPosition = new Vector3(x, 0f, 0f);
            }
        }
    }
}
