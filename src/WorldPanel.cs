using UnityEngine;

/// <summary>
/// One cave on world select: name, preview, stars and the lock or trial state. A tap on an open
/// cave opens its level select; a tap on a locked one opens the WorldInfo popup that says how to
/// open it.
/// </summary>
public class WorldPanel : ButtonBase
{
	private ScreenWorldSelect _parent;

	private CaveInfo _info;
	private bool _locked;
	private bool _purchased;
	private int _stars;
	private int _maxStars;

	public UILabel Name;
	public UILabel Stars;
	public UISprite StarIcon;
	public UISprite Preview;
	public UISprite Locked;
	public UIWidget TrialBanner;
	public UISprite Background;

	protected override void Start ()
	{
		base.Start();
		_frame = Background;
		_sfx = "UI/SFX/Select";
		Refresh();
	}

	public void SetParent(ScreenWorldSelect parent)
	{
		_parent = parent;
	}

	/// <summary>
	/// isPurchased is true for free caves too; only a paid cave not yet bought shows the trial
	/// banner. stars/maxStars show as "12/36".
	/// </summary>
	public void SetWorld(CaveInfo info, bool isLocked, bool isPurchased, int stars, int maxStars)
	{
		_info = info;
		_locked = isLocked;
		_purchased = isPurchased;
		_stars = stars;
		_maxStars = maxStars;

		Name.text = Localization.Get(info.displayName);
		if (!string.IsNullOrEmpty(info.preview)) {
			Preview.spriteName = info.preview;
		}
		Stars.text = _stars.ToString() + "/" + _maxStars.ToString();

		if (_locked) {
			_spriteName = "btn_world_locked";
			_spriteNamePress = "btn_world_locked";
		} else {
			_spriteName = "btn_world";
			_spriteNamePress = "btn_world_press";
		}
		Refresh();

		// A locked cave shows the lock instead of its stars.
		Stars.enabled = !_locked;
		StarIcon.enabled = !_locked;
		Locked.enabled = _locked;
		Preview.color = _locked ? Color.black : Color.white;
		TrialBanner.gameObject.SetActive(!_locked && !_purchased);
	}

	/// <summary>
	/// Called by the WorldInfo popup once the cave has been bought open.
	/// </summary>
	public void Unlock()
	{
		SetWorld(_info, false, _purchased, _stars, _maxStars);
	}

	void OnClick()
	{
		if (_info == null) {
			return;
		}

		if (_locked) {
			ShowWorldInfo();
		} else {
			if (!_purchased) {
				FlurryListener.onCaveTryClicked(_info.name);
			}
			_parent.ActionWorldSelect(_info.name, _info.world);
		}
		SoundManager.PlaySfx(_sfx);
	}

	/// <summary>
	/// A charm cave passes its charm set and how many of its pieces are collected; a star cave
	/// passes the stars it needs and the stars collected.
	/// </summary>
	void ShowWorldInfo()
	{
		string charm = null;
		int required = 0;
		int collected = 0;

		if (CaveInfo.IsCharmUnlock(_info.type)) {
			MysteryBox.CharmInfo charmInfo = GachaManager.GetInstance().GetInfoForReward(_info.name);
			if (charmInfo != null) {
				charm = charmInfo.ID;
				required = charmInfo.totalAvailable;
				collected = GachaManager.GetInstance().GetCharmsCollected(charmInfo.ID);
			}
		} else {
			required = _info.GetStarsRequired();
			collected = Controller.GetInstance().StarsCollected;
		}

		UIController.GetInstance().LoadWorldInfo(_info, _locked, charm, required, collected, this);
	}
}
