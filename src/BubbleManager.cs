/*
 * Keeps one shared manager that shows floating score and token bubbles by reusing fixed pools of
 * objects created in Start. Each create call takes the object at its pool's current index, hands
 * it the values and advances a wrapping index, so the eleventh score bubble reuses the first
 * object. Both create methods need Start to have filled the pools first.
 */
using UnityEngine;

public class BubbleManager : MonoBehaviour {
	
	private const int SCORE_COUNT = 10;
	private const int TOKEN_COUNT = 2;
	
	public GameObject ScorePrefab;
	public GameObject TokenPrefab;
	
	private GameObject[] Scores;
	private int ScoreIndex;
	private GameObject[] Tokens;
	private int TokenIndex;
	
	private static BubbleManager _instance;

    protected BubbleManager ()
    {
    }

    /// <summary>
    /// Returns null until a manager's Awake has run.
    /// </summary>
    public static BubbleManager GetInstance ()
    {
        return _instance;
    }

    protected void Awake ()
    {
        // A second manager destroys its own object and leaves _instance as it is.
        if (_instance != null && _instance != this) {
            Destroy (this.gameObject);
            return;
        }

        _instance = this;
    }
	
	// Use this for initialization
	private void Start () {
		Scores = new GameObject[SCORE_COUNT];
		for (int i = 0; i < SCORE_COUNT; i++)
		{
			Scores[i] = (GameObject)GameObject.Instantiate(ScorePrefab, Vector3.zero, Quaternion.identity);
		}
		ScoreIndex = 0;
		Tokens = new GameObject[TOKEN_COUNT];
		for (int i = 0; i < TOKEN_COUNT; i++)
		{
			Tokens[i] = (GameObject)GameObject.Instantiate(TokenPrefab, Vector3.zero, Quaternion.identity);
		}
		TokenIndex = 0;
	}
	
	public void CreateScoreBubble(int score, Vector3 pos, int bonus, int maxBonus, int multiplier)
	{
		GameObject pool = Scores[ScoreIndex];
		PointsBubble scoreBubble = pool.GetComponent<PointsBubble>();
		scoreBubble.SetScore(score, bonus, maxBonus, multiplier, pos);
		// With 10 objects the index runs 0 to 9 and the call after index 9 uses object 0 again.
		ScoreIndex++;
		if (ScoreIndex >= SCORE_COUNT)
		{
			ScoreIndex = 0;
		}
	}
	
	public void CreateTokenBubble(Vector3 pos)
	{
		GameObject pool = Tokens[TokenIndex];
		TokenBubble token = pool.GetComponent<TokenBubble>();
		token.SetPosition(pos);
		// The token pool holds only two objects, so every third token request reuses the first
		// one.
		TokenIndex++;
		if (TokenIndex >= TOKEN_COUNT)
		{
			TokenIndex = 0;
		}
	}
}
