using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GachaManager : MonoBehaviour
{
    public const int         COMMON_PAYOUT  = 1;
    public const int         SPECIAL_PAYOUT = 2;
    public const int         RARE_PAYOUT    = 3;
    public const int         LEGENDARY_PAYOUT = 10;
    
    [System.Flags]
    public enum Rarity              : uint
        {
            COMMON      = 0,
            SPECIAL     = 0x1,
            RARE        = 0x2,
            LEGENDARY   = 0x4
        }

    float[] COMMON_PERCENTAGE       = new float[3] { 62f, 85f, 47f };
    float[] SPECIAL_PERCENTAGE      = new float[3] { 23f, 10f, 30f };
    float[] RARE_PERCENTAGE         = new float[3] { 10f,  3f, 15f };
    float[] LEGENDARY_PERCENTAGE    = new float[3] {  5f,  2f,  8f };
    float[] POWERUP_PERCENTAGE      = new float[3] { 13f,  0f, 18f };
    float[] CURRENCY_PERCENTAGE     = new float[3] { 22f,  5f, 28f };

    private MysteryBox _mysteryBox;
    private Dictionary<Rarity, int> _rarityPayout;

    private static GachaManager _instance = null;

    protected GachaManager () {}

    static public GachaManager GetInstance ()
    {
        return _instance;
    }

    protected void Awake ()
    {
        if (_instance != null && _instance != this) {
            Destroy (this.gameObject);
            return;
        }

        _instance = this;
    }

	// Use this for initialization
	void Start () 
    {
        _rarityPayout = new Dictionary<Rarity, int>();
        _rarityPayout[Rarity.COMMON]    = GachaManager.COMMON_PAYOUT;
        _rarityPayout[Rarity.SPECIAL]   = GachaManager.SPECIAL_PAYOUT;
        _rarityPayout[Rarity.RARE]      = GachaManager.RARE_PAYOUT;
        _rarityPayout[Rarity.LEGENDARY] = GachaManager.LEGENDARY_PAYOUT;

        _mysteryBox = MysteryBox.Load();
	}

    public int TotalTokens ()
    {
        int numTokens = 0;
        numTokens += InventoryManager.GetInstance().GetItemCount(TileId.Token);
        numTokens += InventoryManager.GetInstance().GetItemCount(TileId.Token_Reward);
        numTokens += InventoryManager.GetInstance().GetItemCount(TileId.Token_Purchase);
        return numTokens;
    }

    public TileId TokenToConsume ()
    {
        if (InventoryManager.GetInstance().GetItemCount(TileId.Token_Purchase) > 0) {
            return TileId.Token_Purchase;
        }

        if (InventoryManager.GetInstance().GetItemCount(TileId.Token_Reward) > 0) {
            return TileId.Token_Reward;
        }

        return TileId.Token;
    }
    
    public Rarity DetermineRarity (TileId boxType)
    {
        int index = (boxType == TileId.Token_Purchase ? 2 : (boxType == TileId.Token_Reward ? 1 : 0));
        float rand = Random.Range (0f, 100f);
        float limit = COMMON_PERCENTAGE[index];
        if (rand <= limit) {
            return Rarity.COMMON;
        }

        limit += SPECIAL_PERCENTAGE[index];
        if (rand <= limit) {
            return Rarity.SPECIAL;;
        }
        
        limit += RARE_PERCENTAGE[index];
        if (rand <= limit) {
            return Rarity.RARE;
        }

        limit += LEGENDARY_PERCENTAGE[index];
        return Rarity.LEGENDARY;
    }

    public int CharmInventoryAvailable ()
    {
        int charmsAvailable = 0;
        for (int i = 0; i < _mysteryBox.charms.Length; ++i) {
            MysteryBox.CharmInfo charm = _mysteryBox.charms[i];
#if !PROFILE_CONTENT
			if (MysteryBox.IsDevOnly((int)charm.type)) {
				continue;
			}
#endif
			if ((charm.type & MysteryBox.BoxAttribute.CHARM) != 0) {
                charmsAvailable += charm.totalAvailable - GetCharmsCollected(charm.ID);
            }
        }

        return charmsAvailable;
    }

    public MysteryBox.CharmInfo[] OpenBox (TileId boxType)
    {
        GachaManager.Rarity rarity = this.DetermineRarity(boxType);
        int numPrizes = _rarityPayout[rarity];
        MysteryBox.CharmInfo[] prizes = new MysteryBox.CharmInfo[numPrizes];
        for (int i = 0; i < numPrizes; ++i) {
            prizes[i] = this.DeterminePrize (rarity, boxType);
            if ((prizes[i].type & MysteryBox.BoxAttribute.CHARM) != 0) {
                this.CollectCharm (prizes[i].ID);
            }
            else if ((prizes[i].type & MysteryBox.BoxAttribute.POWERUP) != 0) {
                TileId reward = (TileId)System.Enum.Parse (typeof(TileId), prizes[i].reward);
                InventoryManager.GetInstance().AddItem (reward, 1);
            }
            else if ((prizes[i].type & MysteryBox.BoxAttribute.CURRENCY) != 0) {
                TileId reward = (TileId)System.Enum.Parse (typeof(TileId), prizes[i].reward);
                InventoryManager.GetInstance().AddItem (reward, 1);
            }
        }

        return prizes;
    }

    MysteryBox.CharmInfo DeterminePrize (Rarity rarity, TileId boxType)
    {
        int index = (boxType == TileId.Token_Purchase ? 2 : (boxType == TileId.Token_Reward ? 1 : 0));
        int powerupRoll = Random.Range (1, 100);
        bool wantsPowerup = false;
        bool wantsCurrency = false;
        if (powerupRoll <= POWERUP_PERCENTAGE[index]) {
            wantsPowerup = true;
        }
        else if (powerupRoll <= POWERUP_PERCENTAGE[index] + CURRENCY_PERCENTAGE[index]) {
            wantsCurrency = true;
        }
        if (!wantsPowerup && !wantsCurrency && CharmInventoryAvailable () < _rarityPayout[rarity]) {
            wantsPowerup = true;
        }

        int possibleLength = 0;
        for (int i = 0; i < _mysteryBox.charms.Length; ++i) {
            MysteryBox.CharmInfo charm = _mysteryBox.charms[i];
#if !PROFILE_CONTENT
			if (MysteryBox.IsDevOnly((int)charm.type)) {
				continue;
			}
#endif
			if ((wantsPowerup && (charm.type & MysteryBox.BoxAttribute.POWERUP) == 0) ||
                (wantsCurrency && (charm.type & MysteryBox.BoxAttribute.CURRENCY) == 0) ||
                (!wantsPowerup && !wantsCurrency && (_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CHARM) == 0)) {
                continue;
            }

            if (this.GetCharmsCollected(charm.ID) < charm.totalAvailable || (charm.type & MysteryBox.BoxAttribute.NOLIMIT) != 0) {
                possibleLength += charm.weight;
            }
        }
        int[] possibles = new int[possibleLength];
        int index2 = 0;
        for (int i = 0; i < _mysteryBox.charms.Length; ++i) {
#if !PROFILE_CONTENT
			if (MysteryBox.IsDevOnly((int)(_mysteryBox.charms[i].type))) {
				continue;
			}
#endif
			if ((wantsPowerup && (_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.POWERUP) == 0) ||
                (wantsCurrency && (_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CURRENCY) == 0) ||
                (!wantsPowerup && !wantsCurrency && (_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.CHARM) == 0)) {
                continue;
            }

            if (this.GetCharmsCollected (_mysteryBox.charms[i].ID) < _mysteryBox.charms[i].totalAvailable ||
                (_mysteryBox.charms[i].type & MysteryBox.BoxAttribute.NOLIMIT) != 0) {
                for (int j = 0; j < _mysteryBox.charms[i].weight; ++j) {
                    possibles[index2++] = i;
                }
            }
        }
        if (possibles.Length > 0) {
            int roll = Random.Range (0, possibles.Length);
            return _mysteryBox.charms[possibles[roll]];
        }
        else {
            return null;
        }
    }

    public void CollectCharm (string charmName)
    {
        int charmsCollected = this.GetCharmsCollected (charmName);
        this.SetCharmsCollected (charmName, charmsCollected + 1);
    }

    public void SetCharmsCollected (string charmName, int numCollected)
    {
        PlayerPrefs.SetInt (charmName, numCollected);
        PlayerPrefs.Save ();
    }

    public int GetCharmsCollected (string charmName)
    {
        int numCollected = 0;
        if (PlayerPrefs.HasKey (charmName)) {
            numCollected = PlayerPrefs.GetInt (charmName);
        }
        return numCollected;
    }

    public void CompleteCollection (string charmName)
    {
        MysteryBox.CharmInfo info = this.GetInfo (charmName);
        if (info != null) {
            this.SetCharmsCollected (charmName, info.totalAvailable);
            if ((info.type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0) {
                WorldsInfo.Unlock (info.reward);
            }
        }
        else {
            Debug.LogError ("Unable to retrieve collection info for " + charmName);
        }
    }

    public MysteryBox.CharmInfo GetInfo (string charmId)
    {
        for (int i = 0; i < _mysteryBox.charms.Length; ++i) {
            MysteryBox.CharmInfo info = _mysteryBox.charms[i];
            if (charmId == info.ID) {
                return info;
            }
        }

        return null;
    }

	public bool IsReward (string rewardID)
	{
		for (int i = 0; i < _mysteryBox.charms.Length; ++i) {
			MysteryBox.CharmInfo info = _mysteryBox.charms[i];
			if (rewardID == info.reward) {
				return true;
			}
		}

		return false;
	}

	public MysteryBox.CharmInfo GetInfoForReward (string rewardID)
	{
		for (int i = 0; i < _mysteryBox.charms.Length; ++i) {
			MysteryBox.CharmInfo info = _mysteryBox.charms[i];
			if (rewardID == info.reward) {
				return info;
			}
		}

		return null;
	}

	public string GetRewardName (string rewardID)
	{
		MysteryBox.CharmInfo info = this.GetInfoForReward (rewardID);
		if ((info.type & MysteryBox.BoxAttribute.UNLOCKSKIN) != 0) {
			Character.CharacterInfo cInfo = CharacterManager.GetInstance ().GetInfo (rewardID);
			return cInfo.displayName;
		}
		else if ((info.type & MysteryBox.BoxAttribute.UNLOCKCAVE) != 0) {
			WorldsInfo worlds = WorldsInfo.Load ();
			foreach (CaveInfo cave in worlds.caves) {
				if (cave.name == rewardID) {
					return cave.displayName;
				}
			}
			return "SOMETHING COOL";
		}
		return "SOMETHING COOL";
	}

    public bool IsRewardUnlocked (string id, out string file, out int required, out int collected)
    {
        if (this.IsReward (id)) {
            MysteryBox.CharmInfo info = this.GetInfoForReward (id);
            file = info.iconname;
            collected = this.GetCharmsCollected (info.ID);
            required = info.totalAvailable;
            bool unlocked = required == 0 || collected >= required;
            return unlocked;
        }
        else {
            file = string.Empty;
            required = 0;
            collected = 0;
            return true;
        }
    }

    public MysteryBox.CharmInfo[] GetCharms ()
    {
        return _mysteryBox.charms;
    }
}
