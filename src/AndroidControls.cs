using UnityEngine;

/// <summary>
/// The touch controls of the island scene; nothing reads or drives them here.
/// </summary>
public class AndroidControls : MonoBehaviour
{
}
