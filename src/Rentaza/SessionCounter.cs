/*
 * Counts launches in PlayerPrefs: each Awake reads the stored count (0 when absent), adds one,
 * saves it and publishes it statically, so the first launch gives 1.
 */
using UnityEngine;

namespace Rentaza
{
    public class SessionCounter : MonoBehaviour
    {
        private const string NUMBER_OF_TIMES_OPENED_KEY = "NumberOfTimesOpened";

        public static int numberOfTimesAppHasBeenOpened;

        void Awake()
        {
            numberOfTimesAppHasBeenOpened = PlayerPrefs.GetInt(NUMBER_OF_TIMES_OPENED_KEY);
            numberOfTimesAppHasBeenOpened++;
            PlayerPrefs.SetInt(NUMBER_OF_TIMES_OPENED_KEY, numberOfTimesAppHasBeenOpened);
        }
    }
}
