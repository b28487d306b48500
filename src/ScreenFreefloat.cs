/*
 * Shows an end-of-run summary over the live game view. Start hides the HUD, fills the labels and
 * up to three stars from the GameController, and subscribes to the back event. Each frame, input
 * axes then pan the main camera within the CameraController limits. Going back restores the HUD,
 * and OnDestroy removes the subscription.
 */
using UnityEngine;

public class ScreenFreefloat : ScreenBase {

    const float _panSpeed = 5.0f;
    public UILabel Score;
	public UILabel Diamonds;
    public UILabel Clock;
    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;
	public UILabel TreasureChests;
	
    // Use this for initialization
    void Start () {
		
		 GameController game = GetController().GetGameController();
		game.HideHUD();
       	TreasureChests.text = game.GetTokens().ToString();
		Score.text = game.GetScore().ToString();
        Clock.text = game.GetTimeLeft().ToString();
        Diamonds.text = game.GetDiamonds().ToString() + "/" + game.GetDiamondsToComplete().ToString();
        // Stars fill in order: a count of 2 sets Star1 and Star2 to the filled sprite and leaves
        // Star3 as authored.
        int stars = game.GetStars();
        if (stars > 0)
			Star1.spriteName="hud_icn_star";
        if (stars > 1)
 			Star2.spriteName="hud_icn_star";
        if (stars > 2)
			Star3.spriteName="hud_icn_star";
		InputManager.backPressedEvent += ActionBack;

    }
	
    // Update is called once per frame
    void Update ()
    {
        Vector2 delta = new Vector2();
        // The two sign flips cancel: a horizontal axis of 1 gives delta.x of -5 here, and OnDrag
        // adds -5 * -0.01 = 0.05 to the camera x each frame.
        delta.x += InputManager.GetAxis("Horizontal") * -_panSpeed;
        delta.y += InputManager.GetAxis("Vertical") * -_panSpeed;
        OnDrag(delta);
    }

	void ActionBack()
	{
		GetController().GetGameController().ShowHUD();
		MoveBackward();
	}

    void OnDrag(Vector2 delta)
    {
		CameraController camcon = GetController().GetGameController().mainCamera.GetComponent<CameraController>();
        Vector3 targetPos = camcon.transform.localPosition;
        targetPos.x += delta.x * -0.01f;
        targetPos.y += delta.y * -0.01f;

        //	--Check camera constraints
        camcon.transform.localPosition = camcon.ClampCameraTargetPos(targetPos);
    }
	
    void OnDestroy()
    {
    	InputManager.backPressedEvent -= ActionBack;
    }
}
