using System.Collections.Generic;

namespace Rentaza.CrossPromo
{
    /// <summary>
    /// One section of the more apps menu: its layout type, title, the toy type that colours its
    /// top bar, and its apps in display order. The hero strip uses one too, without a type.
    /// </summary>
    [System.Serializable]
    public class SectionData
    {
        public enum Type
        {
            AppListWithBanner,
            AppList,
            SquareBanners,
            RectangleBanners
        }

        public Type type;
        public string title;
        public RentazaConstants.Toys toyType;
        public List<AppData> apps = new List<AppData> ();
    }
}
