/*
 * Keeps a named set of RageGroup items in which only the active item is visible, and provides a
 * base component that draws an editor icon. Switchset's ActiveItem setter hides the previous group
 * and shows the new one. ResetItemsVisibility applies that same rule to every item at once. Items
 * creates its dictionary on first access, so callers never get null. RageHandle draws its icon
 * only when Live is set and GizmoFile is non-empty.
 */
using System.Collections.Generic;
using UnityEngine;

#region  Switchset

[System.Serializable]
public class Switchset
{
  /// <summary>
  /// The visible item of switchset
  /// </summary>
  [SerializeField] private string _activeItem = string.Empty;

  /// <summary>
  /// Show the switchset in the inspector
  /// </summary>
  public bool ShowInInspector = true;

  /// <summary>
  /// The visible item of switchset.
  /// </summary>
  public string ActiveItem
  {
    get { return _activeItem; }
    set
    {
      // Setting the current value or a key that is not in Items is ignored, so visibility never
      // changes for an unknown group.
      if (_activeItem == value || !Items.ContainsKey(value))
      {
        return;
      }
      // The old active key may already have been removed, so it is hidden only if it still exists.
      if (Items.ContainsKey(_activeItem))
      {
        Items[_activeItem].Visible = false;
      }
      Items[value].Visible = true;
      _activeItem = value;
    }
  }

  /// <summary>
  /// Resets the switchset item's "Visibility" to Switchset's ActiveItem
  /// </summary>
  public void ResetItemsVisibility()
  {
    foreach (var item in Items)
    {
      // Entries whose group converts to false are skipped.
      if (item.Value)
      {
        item.Value.Visible = item.Key == ActiveItem;
      }
    }
  }

  /// <summary>
  /// Dictionanry of all items (groups)
  /// </summary>
  [SerializeField] private DictStrGroup _items;

  public DictStrGroup Items
  {
    get
    {
      if (_items == null)
      {
        _items = new DictStrGroup();
      }
      return _items;
    }
    set { _items = value; }
  }

  /// <summary>
  /// Adds the new item (Unique groupId)
  /// </summary>
  public void AddItem(string groupId, RageGroup newSwitchsetGroup)
  {
    // A null group or an empty id is silently ignored.
    if (newSwitchsetGroup == null || groupId == string.Empty)
    {
      return;
    }
    try
    {
      Items.Add(groupId, newSwitchsetGroup);
    }
    catch (System.Exception)
    {
      Debug.LogWarning("Error adding dictionary item.");
      // The warning is logged and the exception is rethrown, so the caller still sees the failure.
      throw;
    }
  }

  /// <summary>
  /// Removes the item.
  /// </summary>
  public void RemoveItem(string groupId)
  {
    Items.Remove(groupId);
    if (Items.Count == 0)
    {
      _activeItem = string.Empty;
    }
  }
}
#endregion

#region String_Group
[System.Serializable]
public class DictStrGroup : BetterDictionary<string, RageGroup>
{
}
#endregion

#region String_Switchset
[System.Serializable]
public class DictStrSwitchset : BetterDictionary<string, Switchset>
{
}
#endregion

/// <summary>
/// Rage handle script. All "Rage" scripts should be derived from here.
/// </summary>
[AddComponentMenu("RageTools/Rage Handle")]
[ExecuteInEditMode]
public class RageHandle : MonoBehaviour
{
  public string GizmoFile = string.Empty;
  public bool Live = true;

  public void OnDrawGizmos()
  {
    if (!Live)
    {
      return;
    }

    if (string.IsNullOrEmpty(GizmoFile))
    {
      return;
    }

    // GizmoFile is passed to Gizmos.DrawIcon as the icon name.
    Gizmos.DrawIcon(transform.position, GizmoFile);
  }
}
