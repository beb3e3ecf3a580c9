/*
 * Drives one inventory cell in the UI. It picks a background sprite from a rarity value, points
 * the icon sprite at an image, places corner labels for counts, levels and grades, and toggles a
 * selection frame. Data arrives in one of two ways: a type and id with an optional rarity, or an
 * InventoryBase object built from JSON or fetched by slot from Summer_Cache. The object path reads
 * counts, levels and rarity from the KGameData tables and then calls SetImg, which reads the type
 * and id fields and so must run after they are set. Clicks go through UIEventListener either to a
 * plain delegate or to a callback that receives the stored inventory object, whichever InitGrid
 * overload ran last.
 */
using System;
using LitJson;
using UnityEngine;

public class InventoryGrid : MonoBehaviour
{
	/// <summary>
	/// Replaces any earlier onClick handler on this object and shows the icon for the type and id.
	/// SetInventoryData then runs SetImg with rarity -1, which may initialise the icon again; for
	/// fragments it points the icon at the exchanged item instead.
	/// </summary>
	public void InitGrid(KGameDefine.InventoryType _type, int _id, OnClickDelegate ocDele)
	{
		this._ocDelegate = ocDele;
		UIEventListener.Get(base.gameObject).onClick = new UIEventListener.VoidDelegate(this.GridOnClick);
		this.texutreSprite.Init(_type, _id);
		this.SetInventoryData(_type, _id);
	}

	/// <summary>
	/// Hooks onPress before delegating to the click overload, so the grid ends up with both onPress
	/// and onClick handlers.
	/// </summary>
	public void InitGrid(KGameDefine.InventoryType _type, int _id, OnClickDelegate ocDele, OnPressDelegate opDele)
	{
		this._opDelegate = opDele;
		UIEventListener.Get(base.gameObject).onPress = new UIEventListener.BoolDelegate(this.GridOnPress);
		this.InitGrid(_type, _id, ocDele);
	}

	/// <summary>
	/// Logs a warning instead of throwing when no click delegate was supplied.
	/// </summary>
	public void GridOnClick(GameObject sender)
	{
		if (this._ocDelegate != null)
		{
			this._ocDelegate(sender);
		}
		else
		{
			UnityEngine.Debug.LogWarning("On Click not assign!!");
		}
	}

	/// <summary>
	/// Forwards both press and release, as the bool, to the delegate from the four-argument
	/// InitGrid.
	/// </summary>
	public void GridOnPress(GameObject sender, bool press)
	{
		this._opDelegate(sender, press);
	}

	/// <summary>
	/// Hides both corner labels because this path never sets any. A rarity of -1 means no rarity is
	/// known.
	/// </summary>
	public void SetInventoryData(KGameDefine.InventoryType _type, int _id, int rare)
	{
		this.topLabel.SetActive(false);
		this.bottomLabel.SetActive(false);
		this.type = _type;
		this.id = _id;
		this.SetImg(rare);
	}

	public void SetInventoryData(KGameDefine.InventoryType _type, int _id)
	{
		this.SetInventoryData(_type, _id, -1);
	}

	/// <summary>
	/// Resets the background to the default sprite, then picks a rarity sprite by type. The scales
	/// differ: equipment, clips and treasures map 0 to 4 directly onto rare_0 to rare_4. Heroes,
	/// pets, hero fragments and pet fragments skip rare_1, so 1 gives rare_2 and 3 gives rare_4. A
	/// value that no case matches keeps the default. For example, HERO with rare 2 gives rare_3.
	/// </summary>
	private void SetImg(int rare)
	{
		// Overlays from an earlier fill are destroyed here because the object path adds them again
		// after each SetImg call. Without this, a reused grid would stack stars and fragment
		// icons.
		if (this.HeroStar != null)
		{
			UnityEngine.Object.Destroy(this.HeroStar);
		}
		if (this.FragmentIcon != null)
		{
			UnityEngine.Object.Destroy(this.FragmentIcon);
		}
		// Every refill clears the selection, so callers must call SetSelected again afterwards.
		this.selectFrame.SetActive(false);
		this.BGImg.spriteName = "29";
		if (this.type == KGameDefine.InventoryType.NONE)
		{
			this.topLabel.SetActive(false);
			this.bottomLabel.SetActive(false);
		}
		else if (this.type == KGameDefine.InventoryType.EQUIP || this.type == KGameDefine.InventoryType.CLIP || this.type == KGameDefine.InventoryType.TREASURE)
		{
			int rareIndex = rare;
			if (rareIndex != -1)
			{
				switch (rareIndex)
				{
				case 0:
					this.BGImg.spriteName = "rare_0";
					break;
				case 1:
					this.BGImg.spriteName = "rare_1";
					break;
				case 2:
					this.BGImg.spriteName = "rare_2";
					break;
				case 3:
					this.BGImg.spriteName = "rare_3";
					break;
				case 4:
					this.BGImg.spriteName = "rare_4";
					break;
				}
			}
		}
		else if (this.type == KGameDefine.InventoryType.HERO || this.type == KGameDefine.InventoryType.PET)
		{
			switch (rare)
			{
			case -1:
				this.BGImg.spriteName = "29";
				break;
			case 0:
				this.BGImg.spriteName = "rare_0";
				break;
			case 1:
				this.BGImg.spriteName = "rare_2";
				break;
			case 2:
				this.BGImg.spriteName = "rare_3";
				break;
			case 3:
				this.BGImg.spriteName = "rare_4";
				break;
			}
		}
		else if (this.type == KGameDefine.InventoryType.ITEM)
		{
			if (this.id == 18)
			{
				this.BGImg.spriteName = "rare_4";
			}
		}
		else if (this.type == KGameDefine.InventoryType.CHEST)
		{
			// Chest ids map in pairs onto the same background. Any other chest id keeps the
			// default.
			if (this.id == 4 || this.id == 27)
			{
				this.BGImg.spriteName = "rare_0";
			}
			else if (this.id == 5 || this.id == 28)
			{
				this.BGImg.spriteName = "rare_2";
			}
			else if (this.id == 6 || this.id == 29)
			{
				this.BGImg.spriteName = "rare_3";
			}
			else if (this.id == 7 || this.id == 40)
			{
				this.BGImg.spriteName = "rare_4";
			}
		}
		else if (this.type == KGameDefine.InventoryType.FRAGMENT)
		{
			// Both lookups run for every fragment subtype, including subtype 1, which does not use
			// exchangeId.
			int fragmentType = KGameData.sJSData_FragmentData[this.id]["type"].toInt();
			int exchangeId = KGameData.sJSData_FragmentData[this.id]["exchange"][0].toInt();
			if (fragmentType == 0)
			{
				int rareIndex = rare;
				if (rareIndex != -1)
				{
					switch (rareIndex)
					{
					case 0:
						this.BGImg.spriteName = "rare_0";
						break;
					case 1:
						this.BGImg.spriteName = "rare_2";
						break;
					case 2:
						this.BGImg.spriteName = "rare_3";
						break;
					case 3:
						this.BGImg.spriteName = "rare_4";
						break;
					}
				}
				else
				{
					this.BGImg.spriteName = "29";
				}
				// Hero fragments show the picture of the hero they exchange to. The method returns
				// so the Init call at its end does not overwrite that picture.
				this.texutreSprite.Init(KGameDefine.InventoryType.HERO, exchangeId);
				return;
			}
			if (fragmentType == 1)
			{
				int rareIndex = rare;
				if (rareIndex != -1)
				{
					switch (rareIndex)
					{
					case 0:
						this.BGImg.spriteName = "rare_0";
						break;
					case 1:
						this.BGImg.spriteName = "rare_1";
						break;
					case 2:
						this.BGImg.spriteName = "rare_2";
						break;
					case 3:
						this.BGImg.spriteName = "rare_3";
						break;
					case 4:
						this.BGImg.spriteName = "rare_4";
						break;
					}
				}
				// Subtype 1 fragments show their own image, with the five-step rarity scale.
				this.texutreSprite.Init(this.type, this.id);
				return;
			}
			if (fragmentType == 2)
			{
				int rareIndex = rare;
				if (rareIndex != -1)
				{
					switch (rareIndex)
					{
					case 0:
						this.BGImg.spriteName = "rare_0";
						break;
					case 1:
						this.BGImg.spriteName = "rare_2";
						break;
					case 2:
						this.BGImg.spriteName = "rare_3";
						break;
					case 3:
						this.BGImg.spriteName = "rare_4";
						break;
					}
				}
				else
				{
					this.BGImg.spriteName = "29";
				}
				this.texutreSprite.Init(KGameDefine.InventoryType.PET, exchangeId);
				return;
			}
			if (fragmentType == 3)
			{
				// Subtype 3 fragments show the exchanged chest picture on the default background.
				this.texutreSprite.Init(KGameDefine.InventoryType.CHEST, exchangeId);
				return;
			}
			// Any other fragment subtype returns without calling Init, so the icon keeps whatever
			// it showed before.
			return;
		}
		// Every other type, including NONE, ITEM, CHEST and GEM, shows the icon for its own type
		// and id.
		this.texutreSprite.Init(this.type, this.id);
	}

	private void SetImg()
	{
		this.SetImg(-1);
	}

	public void SetInventoryData(JsonData jsonData)
	{
		InventoryBase invenObj = new InventoryBase(jsonData);
		this.SetInventoryData(invenObj);
	}

	/// <summary>
	/// Types whose branch returns early (equipment, heroes, pets, fragments, clips and treasures)
	/// call SetImg with their own rarity. Items, chests, gems, null input and other types fall
	/// through to SetImg with -1 at the end.
	/// </summary>
	public void SetInventoryData(InventoryBase invenObj)
	{
		this.topLabel.SetActive(false);
		this.bottomLabel.SetActive(false);
		if (invenObj != null)
		{
			this.type = invenObj.type;
			this.id = invenObj.id;
			int level = invenObj.level;
			string data = invenObj.data;
			if (this.type == KGameDefine.InventoryType.ITEM)
			{
				int count = invenObj.num;
				if (count > 0)
				{
					this.SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, count + string.Empty);
				}
				else
				{
					// An item with a zero or negative count is shown as an empty cell.
					this.type = KGameDefine.InventoryType.NONE;
				}
			}
			else if (this.type == KGameDefine.InventoryType.CHEST)
			{
				this.SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, invenObj.num + string.Empty);
			}
			else if (this.type == KGameDefine.InventoryType.EQUIP || this.type == KGameDefine.InventoryType.HERO || this.type == KGameDefine.InventoryType.PET || this.type == KGameDefine.InventoryType.FRAGMENT)
			{
				if (level > 0)
				{
					this.SetCornerLabel(InventoryGrid.Label_Position.TOP_LEFT, "+" + level);
				}
				if (this.type == KGameDefine.InventoryType.EQUIP)
				{
					// Equipment whose set_id is 0 or more always gets rarity 3.
					if (KGameData.sJSData_EquipInfo[this.id]["set_id"].toInt() >= 0)
					{
						this.SetImg(3);
					}
					else
					{
						int equipRare = 0;
						// Otherwise the rarity is the number of ';' separators in the part of data
						// before the first '#', capped at 3. For example, "a;b;c#x" gives "a;b;c",
						// which splits into three pieces and so gives rarity 2, which shows
						// rare_2.
						equipRare = data.Split(new char[]
						{
							'#'
						})[0].Split(new char[]
						{
							';'
						}).Length - 1;
						if (equipRare > 3)
						{
							equipRare = 3;
						}
						else if (equipRare < 0)
						{
							equipRare = 0;
						}
						this.SetImg(equipRare);
					}
				}
				else if (this.type == KGameDefine.InventoryType.HERO)
				{
					int heroRare = 0;
					// Hero rarity comes from the hero table and is capped at 3, which is rare_4 on
					// the hero scale.
					heroRare = KGameData.sJSData_HeroData[this.id]["rare"].toInt();
					if (heroRare > 3)
					{
						heroRare = 3;
					}
					this.SetImg(heroRare);
					// The star overlay is added after SetImg, since SetImg destroys the previous
					// one. Grade 0 shows no stars.
					InventoryHero inventoryHero = new InventoryHero(invenObj);
					if (inventoryHero.grade > 0)
					{
						this.HeroStar = XSGameUtil.sAddHeroStar(base.transform, new Vector3(37f, -32f, -10f), inventoryHero.grade, 50);
					}
				}
				else if (this.type == KGameDefine.InventoryType.PET)
				{
					int petRare = 0;
					petRare = KGameData.sJSData_PetData[this.id]["rare"].toInt();
					if (petRare > 3)
					{
						petRare = 3;
					}
					this.SetImg(petRare);
				}
				else if (this.type == KGameDefine.InventoryType.FRAGMENT)
				{
					int fragmentType = KGameData.sJSData_FragmentData[this.id]["type"].toInt();
					// Fragments always show their count bottom-right, and the level label top-left
					// when the level is above 0.
					this.SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, string.Empty + invenObj.num);
					if (fragmentType == 0)
					{
						// A hero fragment's background follows the rarity of the hero it exchanges
						// to.
						int heroId = KGameData.sJSData_FragmentData[this.id]["exchange"][0].toInt();
						int heroRare = 0;
						heroRare = KGameData.sJSData_HeroData[heroId]["rare"].toInt();
						if (heroRare > 3)
						{
							heroRare = 3;
						}
						this.SetImg(heroRare);
						this.FragmentIcon = XSGameUtil.sAddFragmentIcon(base.transform, new Vector3(-37f, 32f, -10f), "fragment", 50);
					}
					else if (fragmentType == 1)
					{
						this.SetImg(3);
						// The overlay picture is chosen by which of three characters the fragment
						// name contains, checked in order. "str" is also the default when none of
						// them match.
						string fragmentName = KGameData.sJSData_FragmentData[this.id]["name"].toString();
						string picture = "str";
						if (fragmentName.Contains("力"))
						{
							picture = "str";
						}
						else if (fragmentName.Contains("敏"))
						{
							picture = "agi";
						}
						else if (fragmentName.Contains("耐"))
						{
							picture = "sta";
						}
						this.FragmentIcon = XSGameUtil.sAddFragmentIcon(base.transform, new Vector3(-37f, 32f, -10f), picture, 50);
					}
					else if (fragmentType == 2)
					{
						int petId = KGameData.sJSData_FragmentData[this.id]["exchange"][0].toInt();
						int petRare = 0;
						petRare = KGameData.sJSData_PetData[petId]["rare"].toInt();
						if (petRare > 3)
						{
							petRare = 3;
						}
						this.SetImg(petRare);
						this.FragmentIcon = XSGameUtil.sAddFragmentIcon(base.transform, new Vector3(-37f, 32f, -10f), "fragment", 50);
					}
					else if (fragmentType == 3)
					{
						// Subtype 3 fragments keep the default background and only get the
						// fragment overlay.
						this.SetImg();
						this.FragmentIcon = XSGameUtil.sAddFragmentIcon(base.transform, new Vector3(-37f, 32f, -10f), "fragment", 50);
					}
				}
				// Returning here stops the trailing SetImg(-1) from overwriting the rarity and
				// destroying the overlays just added.
				return;
			}
			else if (this.type == KGameDefine.InventoryType.GEM)
			{
				if (level > 0)
				{
					this.SetCornerLabel(InventoryGrid.Label_Position.TOP_LEFT, "+" + level);
				}
				this.SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, string.Empty + invenObj.num);
			}
			else if (this.type == KGameDefine.InventoryType.CLIP)
			{
				// A clip takes its rarity from its treasure, found through the clip table's t_id.
				int treasureId = KGameData.sJsData_Treasure_Clip[this.id]["t_id"].toInt();
				int clipRare = KGameData.sJsData_Treasure[treasureId]["rare"].toInt();
				this.SetImg(clipRare);
				this.SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, string.Empty + invenObj.num);
				return;
			}
			else if (this.type == KGameDefine.InventoryType.TREASURE)
			{
				int treasureRare = KGameData.sJsData_Treasure[this.id]["rare"].toInt();
				this.SetImg(treasureRare);
				// The grade label appears only when the object really is a TreasureAY with a
				// nonzero grade.
				TreasureAY treasureAY = invenObj as TreasureAY;
				if (treasureAY != null)
				{
					int grade = treasureAY.grade;
					if (grade != 0)
					{
						this.SetCornerLabel(InventoryGrid.Label_Position.TOP_RIGHT, "+" + grade);
					}
				}
				return;
			}
		}
		else
		{
			// Null input is shown as an empty cell.
			this.type = KGameDefine.InventoryType.NONE;
		}
		this.SetImg();
	}

	public void SetInventoryData(int slotAt)
	{
		InventoryBase slotData = Summer_Cache.inventoryData.GetSlotAt(slotAt);
		this.SetInventoryData(slotData);
	}

	/// <summary>
	/// For equipment, heroes and pets, a negative slot index puts "E" in the bottom-right label,
	/// replacing any count shown there.
	/// </summary>
	public void SetInventoryDataWithEquip(int slotAt)
	{
		InventoryBase slotData = Summer_Cache.inventoryData.GetSlotAt(slotAt);
		this.SetInventoryData(slotData);
		if ((slotData.type == KGameDefine.InventoryType.EQUIP || slotData.type == KGameDefine.InventoryType.HERO || slotData.type == KGameDefine.InventoryType.PET) && slotAt < 0)
		{
			this.SetCornerLabel(InventoryGrid.Label_Position.BOTTOM_RIGHT, "E");
		}
	}

	public void SetSelected(bool selected)
	{
		this._isSelected = selected;
		if (this._isSelected)
		{
			this.selectFrame.SetActive(true);
			// Restarts the frame's tween each time the grid is selected.
			this.selectFrame.GetComponent<UITweener>().ResetReally();
		}
		else
		{
			this.selectFrame.SetActive(false);
		}
	}

	/// <summary>
	/// Both top positions share topLabel and both bottom positions share bottomLabel, so the left
	/// and right labels in one row cannot show together. A later call moves the label and replaces
	/// its text. Only x changes, to LEFT_X or RIGHT_X; y and z are kept, and each corner tints its
	/// BG differently.
	/// </summary>
	public void SetCornerLabel(InventoryGrid.Label_Position position, string label_text)
	{
		GameObject gameObject;
		switch (position)
		{
		case InventoryGrid.Label_Position.TOP_LEFT:
		{
			gameObject = this.topLabel;
			Vector3 localPosition = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3((float)InventoryGrid.LEFT_X, localPosition.y, localPosition.z);
			gameObject.transform.FindChild("BG").GetComponent<UISprite>().color = new Color(1f, 0f, 0f);
			break;
		}
		case InventoryGrid.Label_Position.TOP_RIGHT:
		{
			gameObject = this.topLabel;
			Vector3 localPosition = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3((float)InventoryGrid.RIGHT_X, localPosition.y, localPosition.z);
			gameObject.transform.FindChild("BG").GetComponent<UISprite>().color = new Color(1f, 0f, 0f);
			break;
		}
		case InventoryGrid.Label_Position.BOTTOM_LEFT:
		{
			gameObject = this.bottomLabel;
			Vector3 localPosition = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3((float)InventoryGrid.LEFT_X, localPosition.y, localPosition.z);
			gameObject.transform.FindChild("BG").GetComponent<UISprite>().color = new Color(0.43529412f, 0.85882354f, 0.57254905f);
			break;
		}
		case InventoryGrid.Label_Position.BOTTOM_RIGHT:
		{
			gameObject = this.bottomLabel;
			Vector3 localPosition = gameObject.transform.localPosition;
			gameObject.transform.localPosition = new Vector3((float)InventoryGrid.RIGHT_X, localPosition.y, localPosition.z);
			gameObject.transform.FindChild("BG").GetComponent<UISprite>().color = new Color(0.35686275f, 0.29411766f, 1f);
			break;
		}
		default:
			return;
		}
		// Null, empty or whitespace-only text hides the label. Any other text is trimmed before
		// display.
		if (label_text == null || label_text.Trim().Length == 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			UILabel label = gameObject.transform.FindChild("Label").GetComponent<UILabel>();
			label.text = label_text.Trim();
		}
	}

	/// <summary>
	/// Switches to callback mode. The stored object is what the callback receives, and onClick is
	/// replaced, so an earlier click delegate no longer fires.
	/// </summary>
	public void InitGrid(InventoryBase invent, OnClickCallBackDelegate callBack)
	{
		this._saveInvent = invent;
		this._callBack = callBack;
		UIEventListener.Get(base.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickCallBack);
		this.SetInventoryData(invent);
	}

	/// <summary>
	/// Clears the callback mode, removes the click handler, shows an empty cell and drops the
	/// selection.
	/// </summary>
	public void ResetGrid()
	{
		this._saveInvent = null;
		this._callBack = null;
		UIEventListener.Get(base.gameObject).onClick = null;
		this.SetInventoryData(KGameDefine.InventoryType.NONE, 0);
		this.SetSelected(false);
	}

	/// <summary>
	/// Fires only when both the callback and the object are set, so a reset grid ignores clicks.
	/// </summary>
	public void OnClickCallBack(GameObject gObj)
	{
		if (this._callBack != null && this._saveInvent != null)
		{
			this._callBack(this._saveInvent);
		}
	}

	public void SetColor(Color color)
	{
		this.texutreSprite.SetColor(color);
	}

	public int id;

	public KGameDefine.InventoryType type;

	public UISprite BGImg;

	public GameObject topLabel;

	public GameObject bottomLabel;

	public KIconTextureSprite texutreSprite;

	public GameObject selectFrame;

	private bool _isSelected;

	/// <summary>
	/// Local x positions used by SetCornerLabel. They are static, so changing one moves the labels
	/// of every grid.
	/// </summary>
	public static int LEFT_X = -35;

	public static int RIGHT_X = 16;

	private OnClickDelegate _ocDelegate;

	private OnPressDelegate _opDelegate;

	/// <summary>
	/// Overlay objects created by the object path and owned by this grid. SetImg destroys them on
	/// the next refill.
	/// </summary>
	private GameObject HeroStar;

	private GameObject FragmentIcon;

	private InventoryBase _saveInvent;

	private OnClickCallBackDelegate _callBack;

	public enum Label_Position
	{
		TOP_LEFT,
		TOP_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_RIGHT
	}
}
