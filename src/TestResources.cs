using UnityEngine;

public class TestResources : MonoBehaviour 
{
	GameObject prefab;
	GameObject instance;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnGUI()
	{
		if (GUI.Button (new Rect(100.0f, 100.0f, 200.0f, 100.0f), "LOAD SINGLE"))
		{
			// The prefab reference is kept so the unload button can drop it before asking Unity to
			// free unused assets.
			prefab = Resources.Load<GameObject>("DE_Default/Prefabs/Decorations/Fungus/BD_fungus_mid_01");
			instance = GameObject.Instantiate(prefab) as GameObject;
		}
		if (GUI.Button (new Rect(100.0f, 200.0f, 200.0f, 100.0f), "UNLOAD SINGLE"))
		{
			GameObject.Destroy(instance);
			instance = null;
			prefab = null;
			// UnloadUnusedAssets only frees assets that nothing references, so both references are
			// cleared first.
			Resources.UnloadUnusedAssets();
		}
		if (GUI.Button (new Rect(100.0f, 300.0f, 200.0f, 100.0f), "LOAD DECORATIONS"))
		{
			// The decoration list must exist before its assets are loaded; the checks below report
			// which step left a gap, and the first decoration is created only when none did.
			TileTypes.decorations = Decorations.Load();
			TileTypes.LoadTileDecorationAssets();

            if (TileTypes.instance == null)
            {
                Debug.Log("ERROR 1");
            }
			else if (TileTypes.decorations == null)
			{
                Debug.Log("ERROR 1.5");
			}
			else if (TileTypes.instance.decorationPrefabs == null)
			{
                Debug.Log("ERROR 2");
            }
			else if (TileTypes.instance.decorationPrefabs[0] == null)
			{
                Debug.Log("ERROR 3");
            }
			else
			{
				instance = GameObject.Instantiate(TileTypes.instance.decorationPrefabs[0]) as GameObject;
				if (instance == null)
				{
					Debug.Log("ERROR 4");
				}
			}
		}
		if (GUI.Button (new Rect(100.0f, 400.0f, 200.0f, 100.0f), "UNLOAD DECORATIONS"))
		{
			GameObject.Destroy(instance);
			instance = null;
			TileTypes.UnloadAllDecorationAssets();
			// This runs after UnloadAllDecorationAssets, so the decoration assets can be freed
			// once nothing references them.
			Resources.UnloadUnusedAssets();
		}
	}
}
