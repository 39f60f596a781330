using UnityEngine;

/// <summary>
/// Whether the HD atlases are loaded; off, the -sd ones serve.
/// </summary>
public class ResolutionSetter : MonoBehaviour
{
	public static bool isHD = false;
}
