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
    /// A section showing its apps as a row of icons with their names, spread evenly across the
    /// section's width. It adds its own apps when given its data. The icon prefab holds a UITexture
    /// and a UILabel for the name (themselves or children), with ButtonActions on its root.
    /// </summary>
    public class AppListSectionView : BannerSectionView
    {
        //----------------------------------------------------------------------
        // Protected Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Shows the app's name under its icon.
        /// </summary>
        /// <param name="appView">The new icon</param>
        /// <param name="appData">Its app</param>
        protected override void SetUpTile(GameObject appView, AppData appData)
        {
            UILabel nameLabel = appView.GetComponentInChildren<UILabel>();
            if (nameLabel != null)
            {
                nameLabel.text = appData.displayName;
            }
        }
    }
}
