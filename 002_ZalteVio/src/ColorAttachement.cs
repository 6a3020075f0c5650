/*
 * Stores one Color value on a Unity component for other code to read.
 */
using UnityEngine;

public class ColorAttachement : MonoBehaviour {

    public Color Color;
}
