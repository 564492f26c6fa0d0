/*
 * A camera component that holds nothing but the Video object field.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
	public GameObject Video;
}
