/*
 * Shows one charm's collection state: SetCollection stores the reward id, and RefreshLayout, run
 * from Start, reads that charm's info and unlock totals from GachaManager. From them it sets the
 * icon, count text, lock, colors and progress bar width. The id only takes effect in Start or in a
 * later RefreshLayout call.
 */
using UnityEngine;

public class StatContainer : MonoBehaviour 
{
	public UILabel 	Count;
	public UISprite	Charm;
	public UISprite	UnlocksSprite;
	public	UISprite Lock;
	public	UISprite	Scrim;
	public	UISprite	Progress;
	
	string _rewardId = string.Empty;
	
	void Start()
	{
		RefreshLayout();
	}
	
	public void SetCollection(int index, string rewardId)
	{
		_rewardId = rewardId;
	}
	
	public	void	RefreshLayout()
	{
		// Get the info about this reward
		MysteryBox.CharmInfo info = GachaManager.GetInstance().GetInfoForReward(_rewardId);
		int current;
		int max;
		string name;
		
		// Determine totals and unlock status
		bool isUnlocked = GachaManager.GetInstance().IsRewardUnlocked(_rewardId, out name, out max, out current);
		
		Charm.spriteName = info.iconname;
		Count.text = current.ToString() + "/" + max.ToString();
		
		Lock.enabled = !isUnlocked;
		if (isUnlocked)
		{
			Scrim.color = new Color(36.0f/255.0f, 140.0f/255.0f, 219.0f/255.0f);
			UnlocksSprite.color = Color.white;
		}
		else
		{
			Scrim.color = new Color(38.0f/255.0f, 42.0f/255.0f, 48.0f/255.0f);
			UnlocksSprite.color = Color.black;
		}
		
		// Is the unlocks sprite showing? Need to make that appear if so.
		if ((info.type & MysteryBox.BoxAttribute.UNLOCKSKIN) != 0)
		{
			Character.CharacterInfo charInfo = CharacterManager.GetInstance().GetInfo(_rewardId);
			UnlocksSprite.spriteName = charInfo.preview;
			Lock.enabled = false;
			UnlocksSprite.enabled = true;
		}
		else
		{
			UnlocksSprite.enabled = false;
		}
		
		// Clamped at 1 so that overcollecting cannot widen the bar: 3 of 4 gives a width of 150,
		// and 5 of 4 gives 200.
		float pct = ((float)current / (float)max);
		if (pct > 1.0f)
		{
			pct = 1.0f;
		}
		
		Progress.width = (int)(pct * 200);
		// The bar stays hidden until at least one has been collected.
		Progress.enabled = (current > 0);
	}
}
