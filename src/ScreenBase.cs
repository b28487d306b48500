using UnityEngine;

/// <summary>
/// Base screen; the static controller is shared by all screens and set again on each Awake.
/// </summary>
public class ScreenBase : MonoBehaviour
{
    private static Controller mainController;

    // Use this for initialization
    protected virtual void Awake()
    {
        mainController = Controller.GetInstance();
    }

    void Start()
    {

    }
	
    // Update is called once per frame
    void Update ()
    {
	}

    public Controller GetController()
    {
        return mainController;
    }

    //--UP--//
    //--These methods are triggered by the NGUI side
    //--Something UP is telling you something about me
    public virtual void StartAnimatingIn()
    {

    }
    public virtual void FinishAnimatingIn()
    {
    
    }
    public virtual void StartAnimatingOut()
    {
       
    }
    public virtual void FinishAnimatingOut()
    {
       
    }

    //--DOWN--//
    //--These methods tell NGUI what to do
    //--Something DOWN is telling you what to do
    public void TransitionIn()
    {
        StartAnimatingIn();
    }
    public void TransitionOut()
    {
        StartAnimatingOut();
    }
    
    public void MoveForward(string whereTo)
    {
        UIController.GetInstance().MoveForward(whereTo);
	}

	public void MoveBackward()
    {
		UIController.GetInstance().MoveBackward();
	}
}
