/*
 * Applies the effect of a triggered power to the player's movement and blob. Trigger looks up the
 * power's data and branches on its type into one of several kinds of effect. Jump and speed powers
 * act on the mover. Shield and amulet powers set timed states on the blob. Spawn and projectile
 * powers place pooled objects near the player that record the blob as their sender. Thunder powers
 * send clouds toward other blobs. The component's Update only counts down the shared thunder
 * cooldown, and any power type not matched below has no effect.
 */
using UnityEngine;

public class PowerCloudEvent{}

public class PowerSystem : MonoBehaviour
{
	//References
	private static Vector3 _pos;
	public static float m_thunderCooldown = 0.0f;

	//Functions
	public void Update()
	{
		//Control all powers cooldown here too
		if (m_thunderCooldown > 0.0f)
			m_thunderCooldown -= Time.deltaTime;
	}

	public static void Trigger(PowerType p_powerType, Move p_move, Blob p_blob)
	{
		// The data entry supplies the object to spawn for the spawn, projectile, cloud and
		// launcher powers.
		PowerData powerData = Bloop.Game.Data.m_powers.Find(p => p.m_type == p_powerType);

		//Jump
		if (p_powerType == PowerType.ExtraJump || p_powerType == PowerType.ExtraJump2 || p_powerType == PowerType.ExtraJump3)
		{
			p_blob.m_display.Flash();
			p_move.Jump(true);
	    }
	    //Extra
	    else if (p_powerType == PowerType.SpeedBoost || p_powerType == PowerType.SpeedBoost2)
	    {
			p_blob.m_display.Flash();
			p_move.Boost(Vector3.right);
		}
	    else if (p_powerType == PowerType.Shield || p_powerType == PowerType.Shield2)
	    {
			p_blob.SetShield(5.0f);
		}
		//Spawns
		else if (p_powerType == PowerType.Jelly || p_powerType == PowerType.Jelly2 || p_powerType == PowerType.Jelly3 ||
				 p_powerType == PowerType.SpiderWeb || p_powerType == PowerType.SpiderWeb2 || p_powerType == PowerType.SpiderWeb3 ||
				 p_powerType == PowerType.Poo || p_powerType == PowerType.Poo2 || p_powerType == PowerType.Poo3 ||
				 p_powerType == PowerType.Mine || p_powerType == PowerType.Mine2 || p_powerType == PowerType.Mine3 ||
				 p_powerType == PowerType.Bomb || p_powerType == PowerType.Bomb2)
	    {
			// Spawned hazards land one unit behind the player, and jelly and web land a further
			// half unit back, so a player at x = 10 drops a mine at x = 9 and a jelly at x = 8.5.
			_pos = p_move.transform.position - Vector3.right;

			if (p_powerType == PowerType.Jelly || p_powerType == PowerType.Jelly2 || p_powerType == PowerType.Jelly3 ||
				p_powerType == PowerType.SpiderWeb || p_powerType == PowerType.SpiderWeb2 || p_powerType == PowerType.SpiderWeb3)
			{
				_pos.x -= 0.5f;
			}

			Quaternion rot = Quaternion.identity;

			if (p_powerType == PowerType.Jelly || p_powerType == PowerType.Jelly2 || p_powerType == PowerType.Jelly3 ||
				p_powerType == PowerType.SpiderWeb || p_powerType == PowerType.SpiderWeb2 || p_powerType == PowerType.SpiderWeb3)
			{
				// Jelly and web get a random whole-degree spin around the z axis, from 0 to 359,
				// while the other hazards stay upright.
				rot = Quaternion.Euler(Vector3.forward * Random.Range(0, 360));
			}

			GameObject go = PoolManager.SpawnObject(powerData.m_object, _pos, rot);
			Kill kill = go.GetComponent<Kill>();
			Stain stain = go.GetComponent<Stain>();

			// Kill and Stain are optional on the spawned object, and each one that is present
			// records the casting blob as its sender.
			if (kill != null)
				kill.m_sender = p_blob;

			if (stain != null)
				stain.m_sender = p_blob;

			if (p_powerType == PowerType.Poo || p_powerType == PowerType.Poo2 || p_powerType == PowerType.Poo3)
				AudioSystem.PlaySFX("PooThrow", p_blob.m_audioSource, false);
			else
				AudioSystem.PlaySFX("PowerAppear", p_blob.m_audioSource, false);
		}
		else if (p_powerType == PowerType.Fireball || p_powerType == PowerType.Fireball2 || p_powerType == PowerType.Fireball3 ||
			     p_powerType == PowerType.Slime || p_powerType == PowerType.Slime2 || p_powerType == PowerType.Slime3)
	    {
			// Projectiles start one unit above and one unit ahead of the player.
			_pos = p_move.transform.position + Vector3.up + Vector3.right;
			GameObject go = PoolManager.SpawnObject(powerData.m_object, _pos, Quaternion.identity);

			Rigidbody2D rigidbody = go.GetComponent<Rigidbody2D>();
			if (rigidbody != null)
			{
				// The velocity is zeroed before the impulse, so a reused pooled object launches
				// with exactly the configured fireball force.
				rigidbody.velocity = Vector2.zero;
				rigidbody.AddForce(Bloop.Game.Data.m_fireballForce, ForceMode2D.Impulse);
			}

			Kill kill = go.GetComponent<Kill>();
			if (kill != null)
				kill.m_sender = p_blob;

			Stain stain = go.GetComponent<Stain>();
			if (stain != null)
				stain.m_sender = p_blob;

			if (p_powerType == PowerType.Fireball || p_powerType == PowerType.Fireball2 || p_powerType == PowerType.Fireball3)
				AudioSystem.PlaySFX("FireballThrow", p_blob.m_audioSource, false);
			else
				AudioSystem.PlaySFX("SlimeballThrow", p_blob.m_audioSource, false);
		}
	    else if (p_powerType == PowerType.MiniThunder || p_powerType == PowerType.MiniThunder2)
	    {
	    	AudioSystem.PlaySFX("ThunderThrow", p_blob.m_audioSource, false);

    		// The target is the blob GetBlob returns for id 1, or for id 2 when the caster is
    		// ranked first.
    		int targetId = 1;
			if (GameplayController.GetRank(p_blob.transform) == 1)
				targetId = 2;
			Transform target = GameplayController.GetBlob(targetId);

			// The cloud is placed one unit above the caster, with z set to 1.
			Vector3 cloudPos = Vector3.up;
			cloudPos.x += p_blob.transform.position.x;
			cloudPos.y += p_blob.transform.position.y;
			cloudPos.z = 1.0f;

			GameObject go = PoolManager.SpawnObject(powerData.m_object, cloudPos, Quaternion.identity);
			go.GetComponent<Cloud>().SetTarget(target.GetComponent<Blob>(), target);
		}
		else if (p_powerType == PowerType.Thunder)
	    {
			Vector3 pos = Vector3.up;
			pos.x += p_blob.transform.position.x;
			pos.y += p_blob.transform.position.y;
			pos.z = 1.0f;

    		AudioSystem.PlaySFX("ThunderThrow", p_blob.m_audioSource, false);

			// One cloud is spawned for every blob except the caster, and all of them start from
			// the same position above the caster.
			for (int i = 0; i < GameplayController.Blobs.Count; i++)
			{
				Transform target = GameplayController.Blobs[i];
				if (target != p_blob.transform)
				{
					GameObject go = PoolManager.SpawnObject(powerData.m_object, pos, Quaternion.identity);
					go.GetComponent<Cloud>().SetTarget(target.GetComponent<Blob>(), target);
				}
			}

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		//Amulet
		else if (p_powerType == PowerType.HotChili)
		{
			// HotChili, Invincibility and SuperSaiyan apply the same six-second ultimate, killer,
			// invincibility and boost states.
			p_blob.m_display.Flash();
			p_blob.SetUlti(6.0f);
			p_blob.SetKiller(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (p_powerType == PowerType.Invincibility)
		{
			p_blob.m_display.Flash();
			p_blob.SetUlti(6.0f);
			p_blob.SetKiller(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (p_powerType == PowerType.SuperSaiyan)
		{
			p_blob.m_display.Flash();
			p_blob.SetUlti(6.0f);
			p_blob.SetKiller(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (p_powerType == PowerType.DarkSide)
		{
			AudioSystem.PlaySFX("LaserThrow", p_blob.m_audioSource, false);

			p_blob.m_display.Flash();
			// DarkSide passes true to a six-second laser ring together with the ultimate,
			// invincibility and boost states, but it does not set killer.
			p_blob.SetLaserRing(6.0f, true);
			p_blob.SetUlti(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (p_powerType == PowerType.BombLauncher)
		{
			p_blob.m_display.Flash();

			// The launcher is instantiated as a child of the blob rather than taken from the pool,
			// so it moves with the player.
			GameObject go = Instantiate(powerData.m_object, p_blob.transform);
			go.GetComponent<BombLauncher>().m_sender = p_blob;

			p_blob.SetUlti(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (p_powerType == PowerType.LaserRing || p_powerType == PowerType.LaserRing2)
		{
			AudioSystem.PlaySFX("LaserThrow", p_blob.m_audioSource, false);
			// The plain laser rings last three seconds, pass false and give no other state.
			p_blob.SetLaserRing(3.0f, false);
		}
	}
}
