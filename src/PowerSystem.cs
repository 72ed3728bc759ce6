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

	public static void Trigger(PowerType _powerType, Move p_move, Blob p_blob)
	{
		PowerData powerData = Bloop.Game.Data.m_powers.Find(p => p.m_type == _powerType);

		//Jump
		if (_powerType == PowerType.ExtraJump || _powerType == PowerType.ExtraJump2 || _powerType == PowerType.ExtraJump3)
		{
			p_blob.m_display.Flash();
			p_move.Jump(true);
	    }
	    //Extra
	    else if (_powerType == PowerType.SpeedBoost || _powerType == PowerType.SpeedBoost2)
	    {
			p_blob.m_display.Flash();
			p_move.Boost(Vector3.right);
		}
	    else if (_powerType == PowerType.Shield || _powerType == PowerType.Shield2)
	    {
			p_blob.SetShield(5.0f);
		}
		//Spawns
		else if (_powerType == PowerType.Jelly || _powerType == PowerType.Jelly2 || _powerType == PowerType.Jelly3 ||
				 _powerType == PowerType.SpiderWeb || _powerType == PowerType.SpiderWeb2 || _powerType == PowerType.SpiderWeb3 ||
				 _powerType == PowerType.Poo || _powerType == PowerType.Poo2 || _powerType == PowerType.Poo3 ||
				 _powerType == PowerType.Mine || _powerType == PowerType.Mine2 || _powerType == PowerType.Mine3 ||
				 _powerType == PowerType.Bomb || _powerType == PowerType.Bomb2)
	    {
			_pos = p_move.transform.position - Vector3.right;

			if (_powerType == PowerType.Jelly || _powerType == PowerType.Jelly2 || _powerType == PowerType.Jelly3 ||
				_powerType == PowerType.SpiderWeb || _powerType == PowerType.SpiderWeb2 || _powerType == PowerType.SpiderWeb3)
			{
				_pos.x -= 0.5f;
			}

			Quaternion rot = Quaternion.identity;

			if (_powerType == PowerType.Jelly || _powerType == PowerType.Jelly2 || _powerType == PowerType.Jelly3 ||
				_powerType == PowerType.SpiderWeb || _powerType == PowerType.SpiderWeb2 || _powerType == PowerType.SpiderWeb3)
			{
				rot = Quaternion.Euler(Vector3.forward * Random.Range(0, 360));
			}

			GameObject go = PoolManager.SpawnObject(powerData.m_object, _pos, rot);
			Kill kill = go.GetComponent<Kill>();
			Stain stick = go.GetComponent<Stain>();

			if (kill != null)
				kill.m_sender = p_blob;

			if (stick != null)
				stick.m_sender = p_blob;

			if (_powerType == PowerType.Poo || _powerType == PowerType.Poo2 || _powerType == PowerType.Poo3)
				AudioSystem.PlaySFX("PooThrow", p_blob.m_audioSource, false);
			else
				AudioSystem.PlaySFX("PowerAppear", p_blob.m_audioSource, false);
		}
		else if (_powerType == PowerType.Fireball || _powerType == PowerType.Fireball2 || _powerType == PowerType.Fireball3 ||
			     _powerType == PowerType.Slime || _powerType == PowerType.Slime2 || _powerType == PowerType.Slime3)
	    {
			_pos = p_move.transform.position + Vector3.up + Vector3.right;
			GameObject go = PoolManager.SpawnObject(powerData.m_object, _pos, Quaternion.identity);

			Rigidbody2D rigidbody = go.GetComponent<Rigidbody2D>();
			if (rigidbody != null)
			{
				rigidbody.velocity = Vector2.zero;
				rigidbody.AddForce(Bloop.Game.Data.m_fireballForce, ForceMode2D.Impulse);
			}

			Kill kill = go.GetComponent<Kill>();
			if (kill != null)
				kill.m_sender = p_blob;

			Stain stick = go.GetComponent<Stain>();
			if (stick != null)
				stick.m_sender = p_blob;

			if (_powerType == PowerType.Fireball || _powerType == PowerType.Fireball2 || _powerType == PowerType.Fireball3)
				AudioSystem.PlaySFX("FireballThrow", p_blob.m_audioSource, false);
			else
				AudioSystem.PlaySFX("SlimeballThrow", p_blob.m_audioSource, false);
		}
	    else if (_powerType == PowerType.MiniThunder || _powerType == PowerType.MiniThunder2)
	    {
	    	AudioSystem.PlaySFX("ThunderThrow", p_blob.m_audioSource, false);

    		int targetId = 1;
			if (GameplayController.GetRank(p_blob.transform) == 1)
				targetId = 2;
			Transform target = GameplayController.GetBlob(targetId);

			Vector3 cloudPos = Vector3.up;
			cloudPos.x += p_blob.transform.position.x;
			cloudPos.y += p_blob.transform.position.y;
			cloudPos.z = 1.0f;

			GameObject go = PoolManager.SpawnObject(powerData.m_object, cloudPos, Quaternion.identity);
			go.GetComponent<Cloud>().SetTarget(target.GetComponent<Blob>(), target);
		}
		else if (_powerType == PowerType.Thunder)
	    {
			Vector3 pos = Vector3.up;
			pos.x += p_blob.transform.position.x;
			pos.y += p_blob.transform.position.y;
			pos.z = 1.0f;

    		AudioSystem.PlaySFX("ThunderThrow", p_blob.m_audioSource, false);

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
		else if (_powerType == PowerType.HotChili)
		{
			p_blob.m_display.Flash();
			p_blob.SetUlti(6.0f);
			p_blob.SetKiller(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (_powerType == PowerType.Invincibility)
		{
			p_blob.m_display.Flash();
			p_blob.SetUlti(6.0f);
			p_blob.SetKiller(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (_powerType == PowerType.SuperSaiyan)
		{
			p_blob.m_display.Flash();
			p_blob.SetUlti(6.0f);
			p_blob.SetKiller(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (_powerType == PowerType.DarkSide)
		{
			AudioSystem.PlaySFX("LaserThrow", p_blob.m_audioSource, false);

			p_blob.m_display.Flash();
			p_blob.SetLaserRing(6.0f, true);
			p_blob.SetUlti(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (_powerType == PowerType.BombLauncher)
		{
			p_blob.m_display.Flash();

			GameObject go = Instantiate(powerData.m_object, p_blob.transform);
			go.GetComponent<BombLauncher>().m_sender = p_blob;

			p_blob.SetUlti(6.0f);
			p_blob.SetInvincibility(6.0f);
			p_move.SetBoost(6.0f);

			NotificationSystem.Publish(new PowerCloudEvent());
		}
		else if (_powerType == PowerType.LaserRing || _powerType == PowerType.LaserRing2)
		{
			AudioSystem.PlaySFX("LaserThrow", p_blob.m_audioSource, false);
			p_blob.SetLaserRing(3.0f, false);
		}
	}
}
