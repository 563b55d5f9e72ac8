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
    /// A section with a titled banner above a row of app icons with their names. MoreAppsView gives
    /// it its apps one by one; icons that carry a UIDragScrollView scroll the menu when dragged.
    /// </summary>
    public class BannerWithAppsSectionView : AppListSectionView
    {
        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        public UIScrollView verticalScrollView;
        // on the banner, so dragging it scrolls the vertical scroll view
        public UIDragScrollView bannerDragScrollView;
        public UILabel titleLabel;

        //----------------------------------------------------------------------
        // Protected Variables
        //----------------------------------------------------------------------

        protected override bool addsAppsWithData { get { return false; } }

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Sets the text of the banner's title.
        /// </summary>
        /// <param name="theTitle">The title</param>
        public void SetTitle(string theTitle)
        {
            titleLabel.text = theTitle;
        }

        //----------------------------------------------------------------------
        // Protected Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Shows the app's name; an icon with a drag scroll view also scrolls the menu.
        /// </summary>
        /// <param name="appView">The new icon</param>
        /// <param name="appData">Its app</param>
        protected override void SetUpTile(GameObject appView, AppData appData)
        {
            base.SetUpTile(appView, appData);

            UIDragScrollView dragScrollView = appView.GetComponent<UIDragScrollView>();
            if (dragScrollView != null)
            {
                dragScrollView.scrollView = verticalScrollView;
            }
        }
    }
}
