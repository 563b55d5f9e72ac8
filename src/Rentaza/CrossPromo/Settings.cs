/*
 * Holds static, writable cross-promotion settings. These are switches for keyboard testing, for
 * pop-ups and for the more-apps feature (split by phone and tablet), and a switch for the test
 * data file. They also hold two base URLs and JSON file names for a test set and the A to D
 * categories, each for general data and for promotions.
 */
namespace Rentaza.CrossPromo
{
    public class Settings
    {
        public static bool USE_KEYBOARD_TESTING = true;
        public static bool USE_POP_UPS_TABLET = true;
        public static bool USE_POP_UPS_PHONE = true;
        public static bool USE_MORE_APPS_PHONE = false;
        public static bool USE_MORE_APPS_TABLET = true;
        public static bool USE_TEST_DATA_PATH = false;
        /// <summary>
        /// Both base URLs end in a slash, so a file name such as A_DATA_PATH can be appended
        /// directly.
        /// </summary>
        public static string BASE_URL = "https://assets.crosspromo.example/data/";
        public static string IMAGE_BASE_URL = "https://assets.crosspromo.example/images/";
        //path for data for different A/B categories
        public static string TEST_DATA_PATH = "test.json";
        public static string A_DATA_PATH = "a.json";
        public static string B_DATA_PATH = "b.json";
        public static string C_DATA_PATH = "c.json";
        public static string D_DATA_PATH = "d.json";

        public static string PROMOTIONS_TEST_DATA_PATH = "chef-promotions.json";
        public static string PROMOTIONS_A_DATA_PATH = "chef-promotions-a.json";
        public static string PROMOTIONS_B_DATA_PATH = "chef-promotions-b.json";
        public static string PROMOTIONS_C_DATA_PATH = "chef-promotions-c.json";
        public static string PROMOTIONS_D_DATA_PATH = "chef-promotions-d.json";
    }
}
