/*
 * Component holding one public integer field, sight, and no behavior.
 */
using UnityEngine;

public class Revealer : MonoBehaviour
{
    public int sight;
}
