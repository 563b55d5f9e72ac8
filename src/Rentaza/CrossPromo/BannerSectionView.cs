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
    /// A section showing its apps as a row of banners, square or rectangular as its prefab's are,
    /// spread evenly across the section's width. It adds its own apps when given its data. The
    /// other sections of tiles in a row build on it.
    /// </summary>
    public class BannerSectionView : SectionView
    {
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        // the banner prefab: a UITexture (itself or a child) with ButtonActions on its root
        public GameObject appPrefab;
        // parent object for the banners
        public GameObject appParent;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        private float width;

        // whether SetSectionData adds the section's apps; the banner with apps is given its apps one
        // by one
        protected virtual bool addsAppsWithData { get { return true; } }

        private List<AppData> apps = new List<AppData>();
        private List<GameObject> appViews = new List<GameObject>();
        private List<UITexture> appTextures = new List<UITexture>();

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Place each banner once the texture downloader has loaded it.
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
        /// Sets the section's width (the screen's) and spreads the banners across it.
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
        /// Sets the section data and adds its apps.
        /// </summary>
        /// <param name="theData">The section data</param>
        public override void SetSectionData(SectionData theData)
        {
            base.SetSectionData(theData);

            if (!addsAppsWithData)
            {
                return;
            }

            foreach (var app in theData.apps)
            {
                AddApp(app);
            }
        }

        /// <summary>
        /// Adds a banner for the app; disabled apps are not shown.
        /// </summary>
        /// <param name="appData">The app</param>
        public override void AddApp(AppData appData)
        {
            if (appData.enabled == false)
            {
                return;
            }

            GameObject appView = AddAppTile(appData, appParent, appPrefab);

            SetUpTile(appView, appData);

            apps.Add(appData);
            appViews.Add(appView);
            appTextures.Add(appView.GetComponentInChildren<UITexture>());

            Reposition();
        }

        //----------------------------------------------------------------------
        // Protected Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Fills in what a section's tile shows beside its image; a banner shows only the image.
        /// </summary>
        /// <param name="appView">The new tile</param>
        /// <param name="appData">Its app</param>
        protected virtual void SetUpTile(GameObject appView, AppData appData)
        {
        }

        //----------------------------------------------------------------------
        // Private Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Centres each banner in an equal share of the width.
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
