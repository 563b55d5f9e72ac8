/// <summary>
/// Small option enums for blending, layer source, settings detail and wrapping.
/// </summary>
public enum AELayerBlendingType
{
    NORMAL = 0,
    ADD = 1
}

public enum AELayerType
{
    COMPOSITION = 0,
    FOOTAGE = 1
}

public enum AESettingsMode
{
    Simple = 0,
    Advanced = 1
}

public enum AEWrapMode
{
    Once = 0,
    Loop = 1
}
