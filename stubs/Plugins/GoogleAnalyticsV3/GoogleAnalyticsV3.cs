// Stand-in for the Google Analytics V3 plugin: GoogleAnalyticsV3, EventHitBuilder, AppViewHitBuilder (hits are printed, never sent).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tracker: each hit is printed as one "[analytics] …" line.
/// </summary>
public class GoogleAnalyticsV3 : MonoBehaviour
{
    /// <summary>
    /// The tracking codes and app fields are read by nothing in this stub; the plugin uses them to
    /// set up its tracker.
    /// </summary>
    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;

    public void StartSession()
    {
        EngineHost.Print("[analytics] session start");
    }

    public void LogScreen(string title)
    {
        LogScreen(new AppViewHitBuilder().SetScreenName(title));
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        EngineHost.Print("[analytics] screen " + builder.GetScreenName());
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCategory)
            .SetEventAction(eventAction)
            .SetEventLabel(eventLabel)
            .SetEventValue(value));
    }

    public void LogEvent(EventHitBuilder builder)
    {
        // Custom dimensions set on the builder are left out of the printed line, whereas the
        // plugin sends them with the hit.
        EngineHost.Print("[analytics] event " + builder.GetEventCategory() + " " + builder.GetEventAction() + " "
            + builder.GetEventLabel() + " " + builder.GetEventValue());
    }
}

/// <summary>
/// Custom dimensions shared by the hit builders.
/// </summary>
public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();

    public T SetCustomDimension(int dimensionNumber, string value)
    {
        customDimensions[dimensionNumber] = value;
        return (T)this;
    }

    public Dictionary<int, string> GetCustomDimensions()
    {
        return customDimensions;
    }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    private string eventCategory = "";
    private string eventAction = "";
    private string eventLabel = "";
    private long eventValue;

    public EventHitBuilder SetEventCategory(string value)
    {
        eventCategory = value;
        return this;
    }

    public EventHitBuilder SetEventAction(string value)
    {
        eventAction = value;
        return this;
    }

    public EventHitBuilder SetEventLabel(string value)
    {
        eventLabel = value;
        return this;
    }

    public EventHitBuilder SetEventValue(long value)
    {
        eventValue = value;
        return this;
    }

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
    public long GetEventValue() { return eventValue; }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
    private string screenName = "";

    public AppViewHitBuilder SetScreenName(string value)
    {
        screenName = value;
        return this;
    }

    public string GetScreenName() { return screenName; }
}
