using UnityEngine;

/// <summary>
/// The base of each stage's handlers, which wire the HUD and the scene's objects to the stage.
/// </summary>
public class ButtonHandlers : MonoBehaviour
{
}
