using UnityEngine;

/// <summary>
/// Gets a component, but adds if the component is not present.
/// </summary>
public abstract class GettableComponent<Type> : MonoBehaviour where Type : Component
{
	/// <summary>
	/// Never returns null, because a missing component is added to go.
	/// </summary>
	public static Type Get(GameObject go)
	{
		Type foundComponent = go.GetComponent<Type>();
		
		if (foundComponent == null)
		{
			foundComponent = go.AddComponent<Type>();
		}
		
		return foundComponent;
	}
}
