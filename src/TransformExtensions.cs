using UnityEngine;

public static class TransformExtensions
{
	/// <summary>
	/// The first descendant of that name, inactive ones included; null where there is none.
	/// </summary>
	public static Transform ChildWithName(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.ChildWithName(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
