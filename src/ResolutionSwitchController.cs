/*
 * Picks a resolution tier from the screen width at Awake and stores it in the static
 * GameResolution that other code uses in resource paths. It then points the two reference atlases
 * at the matching tier atlases, and on destroy points them back at the HD atlases.
 */
using UnityEngine;

public class ResolutionSwitchController : MonoBehaviour
{
    public bool disableInEditor = false;
    public UIAtlas CommonReferenceAtlas;
    public UIAtlas HUDReferenceAtlas;    

    private int HDResolutionCutOff = 960;
    private int UDResolutionCutOff = 2048;

    public static string GameResolution = "HD";

    // Use this for initialization
    void Awake()
    {
        // Check for trigger
        if (disableInEditor == true && Application.isEditor == true)
        {
            // Returning here leaves GameResolution at whatever value it already holds, which is HD
            // unless it was changed earlier.
            return;
        }
        
        // A width of 2048 or more is UD, 960 to 2047 is HD, and anything below is SD; a 1280 wide
        // screen gets HD.
        if (Screen.width >= UDResolutionCutOff)
        {
            GameResolution = "UD";
        }
        else if (Screen.width >= HDResolutionCutOff)
        {
            GameResolution = "HD";
        }
        else
        {
            GameResolution = "SD";
        }

        // Now set the resolution altases
        UIAtlas tempAtlas = Resources.Load("UI/Altases/" + CommonReferenceAtlas.name + "_" + GameResolution, typeof(UIAtlas)) as UIAtlas;
        CommonReferenceAtlas.replacement = tempAtlas.GetComponent<UIAtlas>();
        tempAtlas = Resources.Load("UI/Altases/" + HUDReferenceAtlas.name + "_" + GameResolution, typeof(UIAtlas)) as UIAtlas;
        HUDReferenceAtlas.replacement = tempAtlas.GetComponent<UIAtlas>();
        // Ensure Unity takes out the trash
        Resources.UnloadUnusedAssets();
    }

    void OnDestroy()
    {
        UIAtlas tempAtlas = Resources.Load("UI/Altases/" + CommonReferenceAtlas.name + "_HD", typeof(UIAtlas)) as UIAtlas;
        CommonReferenceAtlas.replacement = tempAtlas.GetComponent<UIAtlas>();
        tempAtlas = Resources.Load("UI/Altases/" + HUDReferenceAtlas.name + "_HD", typeof(UIAtlas)) as UIAtlas;
        HUDReferenceAtlas.replacement = tempAtlas.GetComponent<UIAtlas>();
      
    }
}
