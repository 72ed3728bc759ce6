/*
 * Contract for objects handed a Collision2D through HandleCollision2D.
 */
using UnityEngine;

public interface IForwardCollision2D
{
    void HandleCollision2D(Collision2D collision);
}
