/*
 * Holds a single constant target aspect ratio and defines no behaviour.
 */
using UnityEngine;

public class CameraAspectRatioController : MonoBehaviour
{
    const float targetAspectRatio = 12.65625f;
}
