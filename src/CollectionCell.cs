/*
 * A skin of the collection carousel: shown through the SkinSettingDisplay beside it, selected by its
 * button when the user owns it.
 */
using Bloop;

public class CollectionCell : ScalableCell
{
	public bool m_unused;

	private SkinSetting _setting;

	public void SetSetting(SkinSetting p_setting)
	{
		_setting = p_setting;
		GetComponent<SkinSettingDisplay>().SetSetting(p_setting);
	}

	public void Select()
	{
		if (Game.HasSkin(_setting.m_id))
		{
			Game.User.m_skinSelected = _setting.m_id;
			NotificationSystem.Publish(new SkinSelectionEvent(_setting, true));
		}
	}
}
