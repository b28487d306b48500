/*
 * Loads a texture that matches the current game resolution into the UITexture on the same object
 * at Start, and clears it again on destroy.
 */
using UnityEngine;

public class LoadResolution : MonoBehaviour
{
    public string Filename = System.String.Empty;
    public string Path = System.String.Empty;
    
    // Use this for initialization
    void Start ()
    {   
        UITexture texture = GetComponent<UITexture>();
        if (texture != null)
        {
            // For example, Path "UI/Preview/" and Filename "Logo" at HD resolve to
            // "UI/Preview/HD/Logo"; Path needs its own trailing slash.
            string resourceName = Path + ResolutionSwitchController.GameResolution + "/" + Filename;
            Texture2D tex = (Texture2D)Resources.Load(resourceName, typeof(Texture2D));
            if (tex != null)
            {
                texture.mainTexture = tex;
            }
            else
            {
                Debug.LogError("LoadResolution is unabled to load " + resourceName);
            }
        }
        else
        {
            Debug.LogError("LoadResolution needs a UITexture script!");
        }
    }
    
    /// <summary>
    /// Clearing mainTexture removes this object's reference to the loaded texture.
    /// </summary>
    void OnDestroy()
    {
        UITexture texture = GetComponent<UITexture>();
        if (texture != null)
        {
            texture.mainTexture = null;
        }
        else
        {
            Debug.LogError("LoadResolution needs a UITexture script!");
        }
    }
}
