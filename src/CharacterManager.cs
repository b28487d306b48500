/*
 * Scene singleton that loads the character table in Start and tracks the selected character. The
 * selection is kept by both ID and array index, and persisted under the "Character" PlayerPrefs
 * key. GetInstance returns null until Awake has run. CharacterID, CurCharacterInfo and Reset all
 * need Start to have loaded the table first.
 */
using UnityEngine;

public class CharacterManager : MonoBehaviour 
{
	private int _curCharacterIndex;
	private string _curCharacterID;
	private Character _characterList;
	
	protected CharacterManager() {}
	
	private static CharacterManager _instance;
	
	public string CharacterID{
		get{return _curCharacterID;}
		set{SetCurCharacter(value);}
	}
	
	public Character CharacterList{ get{ return _characterList; }}
	public Character.CharacterInfo CurCharacterInfo{ get{ return _characterList.characters[_curCharacterIndex]; }}

	/// <summary>
	/// A missing key reads as false. The value is stored as 1 or 0.
	/// </summary>
	public bool NewCharacterAvailable
	{ 
		get 
        {
			if(PlayerPrefs.HasKey("NewCharacterAvailable"))
			{
				return PlayerPrefs.GetInt("NewCharacterAvailable") != 0;
			}     
			
            return false;
		} 
		set 
        {
			PlayerPrefs.SetInt("NewCharacterAvailable", value ? 1 : 0);
		}
	}
	
	public static CharacterManager GetInstance()
	{
		return _instance;
	}
	
	/// <summary>
	/// A duplicate destroys its own GameObject and leaves _instance as it is.
	/// </summary>
	protected void Awake ()
	{
		if (_instance != null && _instance != this) 
        {
			Destroy(this.gameObject);
			return;
		} 

        _instance = this;
	}
	
	/// <summary>
	/// With no saved choice, Reset selects the first entry in the table and saves it.
	/// </summary>
	void Start () 
	{
		_characterList = Character.Load();
		
		if(PlayerPrefs.HasKey("Character"))
		{
			_curCharacterID = PlayerPrefs.GetString("Character");
		    _curCharacterIndex = CharIdToIndex(_curCharacterID);
		}
		else
		{
			Reset();
		}
	}

	void SetCurCharacter(string ID)
	{
		_curCharacterID = ID;
        PlayerPrefs.SetString("Character", ID);
        _curCharacterIndex = CharIdToIndex(ID);
    }

    /// <summary>
    /// An ID that is not in the table maps to index 0. In that case CurCharacterInfo returns the
    /// first character while CharacterID still holds the unknown string.
    /// </summary>
    int CharIdToIndex(string ID)
    {
        for(int i=0; i<_characterList.characters.Length; ++i)
        {
            if(ID == _characterList.characters[i].ID)
            {
                return i;
            }
        }

        return 0;
    }
	
	/// <summary>
	/// Unlike CharIdToIndex, an unknown ID here returns null instead of falling back to the first
	/// entry.
	/// </summary>
	public Character.CharacterInfo GetInfo(string ID)
	{
        for(int i=0; i<_characterList.characters.Length; ++i)
        {
            if(ID == _characterList.characters[i].ID)
            {
                return _characterList.characters[i];
            }
        }

        return null;
	}
	
	public void Reset()
	{
		SetCurCharacter(_characterList.characters[0].ID);
    }
}
