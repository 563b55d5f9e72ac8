/// <summary>
/// Selectable only when the base button allows it and the settings panel is open.
/// </summary>
public class BackButtonSettingsClose : BackButtonClickButton {
    protected override bool isSelectable {
        get {
            return base.isSelectable && ControllerSettingsPanel.instance.settingsPanelIsOpen;
        }
    }
}
