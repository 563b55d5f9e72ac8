/*
 * Analytics category and action strings shared by the menus: the two categories, and the actions
 * for the settings tray, the purchase buttons, the mode choice and the toy unlocking.
 */
using UnityEngine;

public static class GAConstants
{
    public static readonly string CAT_GAME = "Game";
    public static readonly string CAT_MENU = "Menu";

    public static readonly string ACT_WATCH_VIDEO = "WatchVideo";
    public static readonly string ACT_OPEN_CALCULATOR = "OpenCalculator";
    public static readonly string ACT_REACH_WEBSITE = "ReachWebsite";
    public static readonly string ACT_REACH_SETTINGS = "ReachSettings";

    public static readonly string ACT_BUY_APPLE_PAY = "BuyApplePay";
    public static readonly string ACT_BUY_WEBSITE = "BuyWebsite";

    public static readonly string ACT_CHOOSE_TOY_MODE_UNLOCKED = "ChooseToyModeUnlocked";
    public static readonly string ACT_CHOOSE_TOY_MODE_LOCKED = "ChooseToyModeLocked";
    public static readonly string ACT_CHOOSE_FINGER_MODE = "ChooseFingerMode";

    public static readonly string ACT_UNLOCK_TOYS = "UnlockToys";
    public static readonly string ACT_GIVE_UP_UNLOCK = "GiveUpUnlock";
}
