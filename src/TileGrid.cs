/*
 * Holds a level layout as a flat row-major array of tile ids, indexed y * width + x, plus an
 * optional array of decorations keyed by id, each with a grid position and a scale. GetTile and
 * SetTile bounds-check coordinates and log an error rather than throw. ExpandBy pads the grid and
 * OptimizeLevel crops it. Both shift every decoration's gridPos by the same offset as the tiles,
 * so decorations stay on the cells they were placed on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DecoInfo
{
    public IntVector2 gridPos;
    public float scaleX;
    public float scaleY;
    public float scaleZ;

    /// <summary>
    /// Scale lives in three float fields. The property builds a new Vector3 on each read and splits
    /// the value back into the fields on each write.
    /// </summary>
    public Vector3 scale { get { return new Vector3( scaleX, scaleY, scaleZ); } set { scaleX = value.x; scaleY = value.y; scaleZ = value.z; } }

    public DecoInfo() { scale = Vector3.one; }
    public DecoInfo(IntVector2 p, Vector3 s) { gridPos = p; scale = s; }
}

[Serializable]
public class TileGrid
{
    public int width;
    public int height;

    public int[] tiles;           

    public sKeyValuePair<int, DecoInfo>[] decorations;

    public TileGrid()
    {
        width = 0;
        height = 0;
    }

    public TileGrid(int widthIn, int heightIn)
    {
        width = widthIn;
        height = heightIn;
        tiles = new int[height * width];
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                tiles[i * width + j] = (int)TileId.Empty;
            }
        }

        // A new grid starts all Empty with a Player at the centre; by integer division, width 5
        // and height 4 put it at (2, 2).
        SetTile(new IntVector2(width / 2, height / 2), TileId.Player);
    }

    bool ValidateTileCoords(IntVector2 v)
    {
        if (v.x < 0 || v.y < 0 || v.x >= width || v.y >= height)
            return false;

        return true;
    }

    public TileId GetTile(IntVector2 v)
    {
        if (!ValidateTileCoords(v))
        {
            Debug.LogError("Tile out of the board (pos = " + v.ToString() + " gridsizex = " + width + " gridsizey = " + height);
            // An out-of-range read returns Empty, so apart from the logged error the caller sees
            // the same result as for an empty cell.
            return TileId.Empty;
        }

        return (TileId)tiles[v.y * width + v.x];
    }

    public void SetTile(IntVector2 v, TileId tile)
    {
        if (!ValidateTileCoords(v))
        {
            Debug.LogError("Tile out of the board (pos = " + v.ToString() + " gridsizex = " + width + " gridsizey = " + height);
            return;
        }

        tiles[v.y * width + v.x] = (int)tile;
    }

    public void ClearDecoration(IntVector2 v)
    {
        if (decorations != null)
        {
            // With zero or one entry the array is set to null rather than resized, either because
            // it is empty or because its only entry matches. A single entry that does not match is
            // left in place.
            if (decorations.Length <= 1)
            {
                if (decorations.Length == 0 || decorations[0].Value.gridPos == v)
                    decorations = null;
                return;
            }

            for (int i = 0; i < decorations.Length; i++)
            {
                if (decorations[i].Value.gridPos == v)
                {
                    // Removes the first entry at v by moving the last entry into its slot and
                    // shrinking the array by one, so entry order is not kept.
                    decorations[i] = decorations[decorations.Length - 1];
                    System.Array.Resize(ref decorations, decorations.Length - 1);
                    return;
                }
            }
        }
    }

    public void SetDecoration(IntVector2 v, int id, Vector3 scale)
    {
        if (decorations == null)
        {
            decorations = new sKeyValuePair<int, DecoInfo>[1];
            decorations[0] = new KeyValuePair<int, DecoInfo>(id, new DecoInfo(v, scale));

            return;
        }

        // An existing entry at the same position is replaced, so SetDecoration keeps at most one
        // decoration per cell. Otherwise the new entry is appended by copying into an array one
        // slot longer.
        for (int i = 0; i < decorations.Length; i++)
        {
            if (decorations[i].Value.gridPos == v)
            {
                decorations[i] = new KeyValuePair<int, DecoInfo>(id, new DecoInfo(v, scale));
                return;
            }
        }

        sKeyValuePair<int, DecoInfo>[] temp_decorations = new sKeyValuePair<int, DecoInfo>[decorations.Length + 1];
        decorations.CopyTo(temp_decorations, 0);
        temp_decorations[temp_decorations.Length - 1] = new KeyValuePair<int, DecoInfo>(id, new DecoInfo(v, scale));
        decorations = temp_decorations;
    }

    public void ExpandBy(int size)
    {
        // Adds size empty cells on every side; a 3x2 grid with size 1 becomes 5x4, and old (0, 0)
        // moves to (1, 1).
        int newWidth = width + (size * 2);
        int newHeight = height + (size * 2);
        int[] newTiles = new int[newHeight * newWidth];

        for (int i = 0; i < newHeight; i++)
        {
            for (int j = 0; j < newWidth; j++)
            {
                newTiles[i * newWidth + j] = (int)TileId.Empty;
            }
        }

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                newTiles[(i + size) * newWidth + (j + size)] = tiles[i * width + j];
            }
        }

        tiles = newTiles;
        width = newWidth;
        height = newHeight;

        if (decorations != null)
        {
            IntVector2 expansion = new IntVector2(size, size);
            for (int i = 0; i < decorations.Length; i++)
            {
                decorations[i].Value.gridPos += expansion;
            }
        }
    }

    public void OptimizeLevel()
    {
        // clear empty rows and columns from the edges of the map

        // find the blank bounds
        const int farOptimalBound = 1000;
        // The sentinels start the bounds inverted so that the first non-Empty tile sets all four.
        int minX = farOptimalBound;
        int minY = farOptimalBound;
        int maxX = -farOptimalBound;
        int maxY = -farOptimalBound;

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                TileId tt = (TileId)(tiles[i * width + j]);
                if (tt != TileId.Empty)
                {
                    minX = Math.Min(j, minX);
                    minY = Math.Min(i, minY);
                    maxX = Math.Max(j, maxX);
                    maxY = Math.Max(i, maxY);
                }
            }
        }

        // Bounds that are still inverted mean every tile is Empty, and the grid is left unchanged.
        if (maxX < minX || maxY < minY)
            return;

        // compute new dimensions
        int newWidth = maxX - minX + 1;
        int newHeight = maxY - minY + 1;
        int[] newTiles = new int[newHeight * newWidth];
        for (int i = 0; i < newHeight; i++)
        {
            for (int j = 0; j < newWidth; j++)
            {
                // Copies out the bounding box of the non-Empty tiles. Content in columns 2 to 4
                // and rows 1 to 3 gives a 3x3 grid, and decorations shift by (2, 1).
                newTiles[i * newWidth + j] = tiles[(i + minY) * width + (j + minX)];
            }
        }

        tiles = newTiles;
        width = newWidth;
        height = newHeight;

        if (decorations != null)
        {
            IntVector2 shrink = new IntVector2(minX, minY);
            for (int i = 0; i < decorations.Length; i++)
            {
                decorations[i].Value.gridPos -= shrink;
            }
        }
    }
}
