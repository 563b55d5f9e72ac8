namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;

    //======================================================================
    // Abstract Classes
    //======================================================================

    /// <summary>
    /// An abstract class for section views (app list, banner, banner with apps).
    /// Used for storing common variables and memethods.
    /// </summary>
    public abstract class SectionView : MonoBehaviour
    {
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public UIWidget topBarSprite;

        //----------------------------------------------------------------------
        // Protected Variables
        //----------------------------------------------------------------------

        protected int index;
        protected SectionData sectionData;

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Abstract method for adding apps to the section.
        /// </summary>
        /// <param name="appData"></param>
        public abstract void AddApp(AppData appData);

        /// <summary>
        /// Sets reference to the section data.
        /// </summary>
        /// <param name="theData">The section data</param>
        public virtual void SetSectionData(SectionData theData)
        {
            sectionData = theData;
            // The colour is applied only when a top bar is assigned; sectionData is stored in
            // every case.
            if (topBarSprite != null)
            {
                switch (sectionData.toyType)
                {
                    case RentazaConstants.Toys.Counts:
                        topBarSprite.color = new Color(1f, 0.29f, 0.21f);
                        break;
                    case RentazaConstants.Toys.Words:
                        topBarSprite.color = new Color(0.21f, 0.7647f, 1f);
                        break;
                    case RentazaConstants.Toys.Shapes:
                        topBarSprite.color = new Color(1f, 0.6f, 0.0745f);
                        break;
                    // Any toy type without its own case gets the green colour.
                    default:
                        topBarSprite.color = new Color(0.601f, 0.83f, 0.22f);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a tile of the prefab under the parent, its ButtonActions set to open the app's link
        /// and log the click with this section's title.
        /// </summary>
        /// <param name="appData">The app</param>
        /// <param name="parent">The tiles' parent</param>
        /// <param name="prefab">The tile prefab, with ButtonActions on its root</param>
        /// <returns>The new tile</returns>
        protected GameObject AddAppTile(AppData appData, GameObject parent, GameObject prefab)
        {
            GameObject appView = NGUITools.AddChild(parent, prefab);

            ButtonActions buttonActions = appView.GetComponent<ButtonActions>();
            buttonActions.url = appData.linkURL;
            buttonActions.analyticsType = ButtonActions.AnalyticsType.LogMoreAppsClick;
            buttonActions.imageName = appData.imageURL;
            buttonActions.sectionName = sectionData.title;
            buttonActions.appName = appData.displayName;

            return appView;
        }

        /// <summary>
        /// Sets the index for the sections.
        /// </summary>
        /// <param name="theIndex">The index</param>
        public void SetIndex(int theIndex)
        {
            index = theIndex;
        }
    }
}
