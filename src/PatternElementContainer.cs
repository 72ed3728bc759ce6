/*
 * Ties a PatternElement to the game object that carries this component.
 */
using UnityEngine;

public class PatternElementContainer : MonoBehaviour
{
    public PatternElement m_element;
}
