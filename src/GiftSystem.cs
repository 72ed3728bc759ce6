/*
 * Gives out timed gifts. Claim sets the next gift time, reads the reward from a fixed cycle
 * indexed by the user's gift count, advances the count, and doubles the reward for VIP users.
 */
using Bloop;
using UnityEngine;


public class GiftSystem : MonoBehaviour
{
    private static int[] Rewards = new int[]
    {
        25,
        10, 15, 15, 10, 50, 15, 20, 10, 25, 10,
        15, 15, 10, 10, 15, 10, 10, 20, 20, 10,
        10, 10, 15, 10, 10, 25, 10, 10, 10
    };

	private static GiftSystem Instance;

	public static int Timer
	{
		// The wait is 600 before the first gift is claimed and 14400 after that.
		get { return Game.User.m_giftCounter < 1 ? 600 : 14400; }
	}

	public static int RemainingTime
	{
		get
		{
			int time = Utils.Timestamp();
			return Game.User.m_nextGiftTimestamp - time;
		}
	}



	private void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			NotificationSystem.Subscribe(this);
		}
	}

	public static int Claim()
	{
		Game.User.m_nextGiftTimestamp = Utils.Timestamp() + Timer;
		// The cycle has 30 entries, so the 31st claim uses the first value again.
		int reward = Rewards[Game.User.m_giftCounter%Rewards.Length];
		Game.User.m_giftCounter++;
		if(Game.User.m_vip) { reward *= 2; }

		return reward;
	}
}
