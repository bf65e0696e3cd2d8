/*
 * Data only: a transform, integer X and Y ranges and spacing offsets, with no behaviour of its
 * own.
 */
using UnityEngine;

public class RepeatObject : MonoBehaviour {
    public Transform obj;
    public int minX, maxX;
    public int minY, maxY;
    public float xOffset = 1.0f;
    public float yOffset = 1.0f;

}
