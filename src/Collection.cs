/*
 * Builds a snapping horizontal carousel of skins, with owned skins placed first. It creates one
 * empty holder per skin but only eight real cells, which are moved between holders as the page
 * changes. Update does the first build once m_root exists and then follows the snap control's
 * current page. A new-skin event rebuilds the skin list, destroys the holders and clears _init, so
 * the next Update builds everything again.
 */
using System.Collections.Generic;
using Bloop;
using UnityEngine;

public class Collection : MonoBehaviour
{
	private List<CollectionCell> _cells;
	/// <summary>
	/// The skin cell prefab
	/// </summary>
	public GameObject m_prefabCell;

	public GameObject m_prefabCellHolder;
	public Transform m_root;
	public HorizontalScrollSnap m_horizontalScrollSnap;
	/// <summary>
	/// The page the cells were last laid out for. Update compares it with CurrentPage every frame.
	/// </summary>
	private int _index;
	/// <summary>
	/// False means the carousel must be built on the next Update. It is set in Update and cleared
	/// by HandleEvent.
	/// </summary>
	private bool _init;

	private List<SkinSetting> _listSkins;

	private void Start()
	{
		_cells = new List<CollectionCell>();
		_listSkins = new List<SkinSetting>();
		NotificationSystem.Subscribe(this);

		UpdateSkinList();

		SkinSetting skin = Game.User.SkinSelected;
		_index = skin != null ? _listSkins.IndexOf(skin) : 0;
	}

	/// <summary>
	/// Owned skins are inserted at a front position that moves forward, so both groups keep their
	/// data order. For example, data [A,B,C] with only C owned gives [C,A,B].
	/// </summary>
	private void UpdateSkinList()
	{
		_listSkins.Clear();
		int ownedSkinCount = 0;
		for (int i = 0; i < Game.Data.m_skins.Count; i++)
		{
			var skin = Game.Data.m_skins[i];
			if (Game.HasSkin(skin.m_id))
			{
				_listSkins.Insert(ownedSkinCount, skin);
				ownedSkinCount++;
			}
			else
			{
				_listSkins.Add(skin);
			}
		}
	}

	private void OnEnable()
	{
		if (_init)
		{
			// After the screen was hidden, this brings the cells back in line with the snap page,
			// but only once the carousel has been built.
			UpdateCurrent(m_horizontalScrollSnap.CurrentPage);
		}
	}

	private void UpdateDisplay()
	{
		if (m_root != null)
		{
			// Add placeholder
			for (int i = 0; i < _listSkins.Count; i++)
			{
				GameObject cellHolder = Instantiate(m_prefabCellHolder);
				cellHolder.transform.localPosition = Vector3.zero;
				m_horizontalScrollSnap.AddChild(cellHolder);
			}

			// Set all settings
			for (int i = 0; i < 8; i++) // set only first 8 before loop instantiate
			{
				Transform cellHolder = m_root.GetChild(i);
				SkinSetting skin = _listSkins[i];

				GameObject go = Instantiate(m_prefabCell, cellHolder, false);
				go.transform.localPosition = Vector3.zero;

				CollectionCell cell = go.GetComponent<CollectionCell>();
				cell.m_index = i;
				cell.SetSetting(skin);
				_cells.Add(cell);
			}

			// Positions are refreshed first so that GetPositionFromIndex reads the updated layout.
			m_horizontalScrollSnap.RefreshPos();

			for (int i = 0; i < _cells.Count; i++)
			{
				_cells[i].SetPosRef(m_horizontalScrollSnap.GetPositionFromIndex(_cells[i].m_index));
			}
		}
	}

	public void HandleEvent(NewSkinEvent p_event)
	{
		UpdateSkinList();

		// remove old
		_cells.Clear();
		// Destroys the holders from the last child to the first.
		for (int i = m_root.childCount - 1; i >= 0; i--)
		{
			Destroy(m_root.GetChild(i).gameObject);
			m_root.GetChild(i).SetParent(null);
		}

		_init = false;
		UpdateCurrent(_index);
	}

	void Update()
	{
		if (m_root != null)
		{
			if (!_init)
			{
				_init = true;
				UpdateDisplay();
				// The snap control is moved to the page before UpdateCurrent, so the page and the
				// window of cells agree.
				m_horizontalScrollSnap.GoToScreen(_index, false);
				UpdateCurrent(_index);
			}
			else if (_index != m_horizontalScrollSnap.CurrentPage)
			{
				UpdateCurrent(m_horizontalScrollSnap.CurrentPage);
			}

			for (int i = 0; i < _cells.Count; i++)
			{
				CollectionCell cell = _cells[i];
				cell.SetPosRef(m_root.localPosition);
			}
		}
	}

	/// <summary>
	/// Returns the first cell flagged unused and marks it used, or null if none is free.
	/// </summary>
	private CollectionCell GetUnusedCell()
	{
		CollectionCell cell = null;

		for (int i = 0; i < _cells.Count; i++)
		{
			if (_cells[i].m_unused)
			{
				cell = _cells[i];
				cell.m_unused = false;
				break;
			}
		}
		return cell;
	}

	private void UpdateCurrent(int p_newIndex)
	{
		if (m_root != null)
		{
			AudioSystem.PlaySFX("UIScrollStep");
			_index = p_newIndex;

			// Clean up
			for (int i = 0; i < _cells.Count; i++)
			{
				// The kept window is [p_newIndex-4, p_newIndex+4), which is eight indices for the
				// eight cells. For example, index 10 keeps cells 6 to 13 and frees the rest for
				// reuse.
				if (_cells[i].m_index < p_newIndex - 4 || _cells[i].m_index >= p_newIndex + 4)
				{
					_cells[i].m_unused = true;
				}
				else
				{
					_cells[i].m_unused = false;
				}
			}

			// Update displayed cells
			for (int i = _index - 4; i < _index + 4; i++)
			{
				if (i >= 0 && i < m_root.childCount)
				{
					Transform cellHolder = m_root.GetChild(i);
					Transform cellGo = null;
					CollectionCell cell = null;

					SkinSetting skinSetting = _listSkins[i];

					// An empty holder takes a freed cell. A holder that already has a cell keeps
					// it and only rebinds the skin.
					if (cellHolder.childCount == 0)
					{
						cell = GetUnusedCell();
						cellGo = cell.transform;

						cellGo.SetParent(cellHolder);
						cellGo.localPosition = Vector3.zero;
					}
					else
					{
						cellGo = cellHolder.GetChild(0);
						cell = cellGo.GetComponentInChildren<CollectionCell>();
					}

					cell.m_index = i;
					cell.SetSetting(skinSetting);

					SkinSettingDisplay settingDisplay = cellGo.GetComponent<SkinSettingDisplay>();

					if (settingDisplay != null)
					{
						settingDisplay.SetSetting(skinSetting);
						settingDisplay.SetState(SkinState.Idle);
					}
				}
			}
		}
	}
}

public class ShareSkinEvent
{

}
