/*
 * Stand-in for the standard assets' BlurOptimized image effect (UnityStandardAssets.ImageEffects),
 * not the real effect: nothing is blurred; its enabled flag is all there is.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour { }
}
