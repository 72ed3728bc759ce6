/*
 * Exposes an Open method that asks SocialGameSystem to show the leaderboard.
 */
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
    public void Open()
    {
        SocialGameSystem.ShowLeaderboard();
    }
}
