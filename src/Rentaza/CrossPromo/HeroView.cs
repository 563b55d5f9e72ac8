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
    /// The hero strip at the top of the more apps menu: one large banner per app, side by side
    /// from the left, each as wide as its image's aspect gives at the banner's height.
    /// </summary>
    public class HeroView : SectionView
    {
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        // the banner prefab: a UITexture (itself or a child) with ButtonActions on its root
        public GameObject appPrefab;
        // parent object for the banners
        public GameObject appParent;
        // the gap between two banners
        public float spacing = 20f;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        private List<AppData> apps = new List<AppData>();
        private List<GameObject> appViews = new List<GameObject>();
        private List<UITexture> appTextures = new List<UITexture>();

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Place each image once the texture downloader has loaded it, then line the banners up
        /// again for their new widths.
        /// </summary>
        private void Update()
        {
            bool hasPlacedImage = false;

            for (int i = 0; i < apps.Count; i++)
            {
                if (apps[i].imageHasBeenPlaced == false && apps[i].imageTexture != null)
                {
                    apps[i].imageHasBeenPlaced = true;

                    Texture2D texture = apps[i].imageTexture;
                    appTextures[i].mainTexture = texture;
                    appTextures[i].width = Mathf.RoundToInt(appTextures[i].height * (float)texture.width / (float)texture.height);
                    hasPlacedImage = true;
                }
            }

            if (hasPlacedImage)
            {
                Reposition();
            }
        }

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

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

            apps.Add(appData);
            appViews.Add(appView);
            appTextures.Add(appView.GetComponentInChildren<UITexture>());

            Reposition();
        }

        //----------------------------------------------------------------------
        // Private Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Lines the banners up from the left, centred on their widths.
        /// </summary>
        private void Reposition()
        {
            float x = 0f;

            for (int i = 0; i < appViews.Count; i++)
            {
                float width = appTextures[i].width;
                appViews[i].transform.localPosition = new Vector3(x + width * 0.5f, 0f, 0f);
                x += width + spacing;
            }
        }
    }
}
