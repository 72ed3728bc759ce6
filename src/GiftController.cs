/*
 * Runs a gift-opening sequence soon after the object starts. Claim is invoked after 0.1 and runs
 * its sequence once per instance, scheduling a pop sound, then the reward grant, then a
 * currency-update notification, at fixed delays. GetReward takes the amount from GiftSystem, shows
 * it in the reward popup, credits the user, publishes the update and claim events, and closes its
 * own popup.
 */
using Bloop;
using UnityEngine;


public class ClaimGiftEvent
{
}

public class GiftController : MonoBehaviour
{
	public Animator m_animator;
	private bool _claimUsed;


	private void Start()
	{
		NotificationSystem.Subscribe(this);

		Invoke("Claim", 0.1f);
	}

	public void Claim()
	{
		if(!_claimUsed)
		{
			_claimUsed = true;
			AudioSystem.PlaySFX("RewardPressed");

			m_animator.SetTrigger("Claim");
			Invoke("PlaySoundPop", 0.6f);
			Invoke("GetReward", 0.8f);
			Invoke("SendNotification", 2f);
		}
	}

	public void PlaySoundPop()
	{
		AudioSystem.PlaySFX("RewardPop");
	}

	public void GetReward()
	{
		int rewardCurrency = GiftSystem.Claim();
		RewardDisplay display = Game.Data.m_rewardCurrency.GetComponent<RewardDisplay>();
		display.m_freeReward = true;
		display.m_forceClose = false;
		display.SetReward(rewardCurrency);
		Popup.Display(Game.Data.m_rewardCurrency, true);
		Game.User.AddCurrency(rewardCurrency);

		NotificationSystem.Publish(new CurrencyUpdateEvent());

		NotificationSystem.Publish(new ClaimGiftEvent());
		AudioSystem.PlaySFX("Reward");
		Popup.ClosePopup(transform, true);
	}

	public void SendNotification()
	{
		NotificationSystem.Publish(new CurrencyUpdateEvent());
	}
}
