/*
 * A no-argument change callback plus the three request states Waiting, Reading and Done.
 */
namespace HTTP
{
    public delegate void ContentsChangedDelegate();

    public enum RequestState
    {
        Waiting = 0,
        Reading = 1,
        Done = 2
    }
}
