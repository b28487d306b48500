/*
 * Keeps a static map from each grid cell to the one decoration object in it. Start registers the
 * object under its cell and destroys any earlier decoration there. OnDestroy unregisters the
 * object only if the map still points to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileDecoration : MonoBehaviour
{
    public static Dictionary<IntVector2, TileDecoration> decorationMap = new Dictionary<IntVector2, TileDecoration>();

    // MONOBEHAVIOUR!!
    [HideInInspector]
	protected IntVector2 _tileGridPosition = new IntVector2();

	public virtual IntVector2 tileGridPosition
	{
		get { return _tileGridPosition; }
	}

	/// <summary>
	/// Must run before Start, which uses this position as the map key.
	/// </summary>
	public void InitializeGridPosition(IntVector2 position)
	{
		_tileGridPosition = position;
	}

    public static void DestroyAll()
    {
        // The map is swapped out first, so enumeration is not disturbed and the deferred OnDestroy
        // calls find nothing of theirs to remove.
        var prevMap = decorationMap;
        decorationMap = new Dictionary<IntVector2,TileDecoration>();
        foreach (var pos in prevMap.Keys)
        {
            Destroy(prevMap[pos].gameObject);
        }
    }

    public static void DestroyAt(IntVector2 pos)
    {
        TileDecoration deco = null;
        if (decorationMap.TryGetValue(pos, out deco))
        {
            Destroy(deco.gameObject);
        }
    }

    void Awake()
    {
    }

    void Start()
    {
        TileDecoration deco = null;
        if (decorationMap.TryGetValue(tileGridPosition, out deco))
        {
            Destroy(deco.gameObject);
        }
        decorationMap[tileGridPosition] = this;
    }

    void OnDestroy()
    {
        TileDecoration deco = null;
        if (decorationMap.TryGetValue(tileGridPosition, out deco) && object.ReferenceEquals(deco, this))
        {
            decorationMap.Remove(tileGridPosition);
        }
    }
}
