/*
 * Lists the two actions that can be chosen for a timeout.
 */
namespace StoreDemo
{
    public enum TimeOutBehavior
    {
        relaunchTitle = 0,
        quitAPP = 1
    }
}
