/*
 * A sloped static tile whose direction value picks two open sides; every other side counts as
 * walled. Entry, exit, visual offset and route all branch on the same four direction values.
 * CanOtherMoveIntoSelf and CanExitTile both go through HasWallOnSide, using the offset from this
 * tile to the other cell. ExitTo sends a mover on a diagonal for two of the four travel
 * directions, and falls back to the orthogonal cell from GetIntermediateTile when the diagonal
 * cell's static tile refuses the mover. AdjustDynamicPositionVisually returns a vertical offset
 * that moves a dynamic tile onto the slope surface.
 */
using UnityEngine;

public class TileSlant : TileBasic
{
	/// <summary>
	/// Each of the four directions sets false for exactly two sides. Any other offset, such as a
	/// diagonal, a distance of two or more cells, or zero, returns true, and so does any direction
	/// outside these four.
	/// </summary>
	private bool HasWallOnSide(IntVector2 side) {
		bool isWalled = true;
		if (direction == TileDirection._0rd0) {
			if (side == IntVector2.down) {
				isWalled = false;
			}
			if (side == IntVector2.right) {
				isWalled = false;
			}
		} else if (direction == TileDirection._ur00) {
			if (side == IntVector2.up) {
				isWalled = false;
			}
			if (side == IntVector2.right) {
				isWalled = false;
			}
		} else if (direction == TileDirection._u00l) {
			if (side == IntVector2.up) {
				isWalled = false;
			}
			if (side == IntVector2.left) {
				isWalled = false;
			}
		} else if (direction == TileDirection._00dl) {
			if (side == IntVector2.down) {
				isWalled = false;
			}
			if (side == IntVector2.left) {
				isWalled = false;
			}
		}
		return isWalled;
	}
	/// <summary>
	/// The result of HasWallOnSide is returned as is. A mover is therefore refused when it stands
	/// on one of the two listed sides, for example directly below or to the right of a _0rd0 tile.
	/// </summary>
	public override bool CanOtherMoveIntoSelf(TileDynamic mover) {
		IntVector2 diff = mover.tileGridPosition - tileGridPosition;
		return HasWallOnSide(diff);
	}

	/// <summary>
	/// Uses the same side test as entry, here measured toward the cell being moved to.
	/// </summary>
	public override bool CanExitTile(IntVector2 position) {
		IntVector2 diff = position - tileGridPosition;
		return HasWallOnSide(diff);
	}

	/// <summary>
	/// Grid coordinates are used as world coordinates here, with the tile centre at (x, y). Only a
	/// point inside the unit square around that centre gets a non-zero result.
	/// </summary>
	public override Vector2 AdjustDynamicPositionVisually(Vector2 dynamicWorldPosition) {
		Vector2 tileCenter = new Vector2(tileGridPosition.x, tileGridPosition.y);
		Vector2 local = dynamicWorldPosition - tileCenter;
		if (local.x >= -0.5 && local.x <= 0.5 && local.y >= -0.5 && local.y <= 0.5) {
			// This shifts the local point into the range 0 to 1 on both axes, so the slope lines
			// are y = x or y = 1 - x.
			local += Vector2.one * 0.5f;
			Vector2 less = local;
			less.y -= 0.5f;
			Vector2 more = local;
			more.y += 0.5f;
			Vector2 localHit;
			float diff;
			// For _0rd0 the slope is y = x. A mover at the centre gives local (0.5, 0.5), less.y =
			// 0 and diff = 0.5, so the offset returned is (0, 0.5). The "less" branches lift the
			// mover, and the "more" branches give a zero or negative y.
			if (direction == TileDirection._0rd0) {
				localHit = less;
				diff = local.x;
				if (localHit.y <= diff) {
					return new Vector2(0.0f, diff - localHit.y);
				}
			} else if (direction == TileDirection._ur00) {
				localHit = more;
				diff = 1f - local.x;
				if (localHit.y >= diff) {
					return new Vector2(0.0f, diff - localHit.y);
				}
			} else if (direction == TileDirection._u00l) {
				localHit = more;
				diff = local.x;
				if (localHit.y >= diff) {
					return new Vector2(0.0f, diff - localHit.y);
				}
			} else if (direction == TileDirection._00dl) {
				localHit = less;
				diff = 1f - local.x;
				if (localHit.y <= diff) {
					return new Vector2(0.0f, diff - localHit.y);
				}
			}
		}
		// Returned for points outside the square, for points on the open side of the line, and for
		// directions outside these four.
		return Vector2.zero;
	}

	/// <summary>
	/// With an unknown direction or a non-unit travelDir, dest stays on this tile. For each
	/// direction, two travel directions lead straight to the neighbour and the other two lead
	/// diagonally along the slope.
	/// </summary>
	public override IntVector2 ExitTo(TileDynamic mover, IntVector2 travelDir) {
		IntVector2 dest = tileGridPosition;
		if (direction == TileDirection._0rd0) {
			if (travelDir == IntVector2.up) {
				dest = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.left) {
				dest = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.right) {
				dest = tileGridPosition + IntVector2.upRight;
			}
			if (travelDir == IntVector2.down) {
				dest = tileGridPosition + IntVector2.downLeft;
			}
		} else if (direction == TileDirection._ur00) {
			if (travelDir == IntVector2.up) {
				dest = tileGridPosition + IntVector2.upLeft;
			}
			if (travelDir == IntVector2.left) {
				dest = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.right) {
				dest = tileGridPosition + IntVector2.downRight;
			}
			if (travelDir == IntVector2.down) {
				dest = tileGridPosition + travelDir;
			}
		} else if (direction == TileDirection._u00l) {
			if (travelDir == IntVector2.up) {
				dest = tileGridPosition + IntVector2.upRight;
			}
			if (travelDir == IntVector2.left) {
				dest = tileGridPosition + IntVector2.downLeft;
			}
			if (travelDir == IntVector2.right) {
				dest = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.down) {
				dest = tileGridPosition + travelDir;
			}
		} else if (direction == TileDirection._00dl) {
			if (travelDir == IntVector2.up) {
				dest = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.left) {
				dest = tileGridPosition + IntVector2.upLeft;
			}
			if (travelDir == IntVector2.right) {
				dest = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.down) {
				dest = tileGridPosition + IntVector2.downRight;
			}
		}
		// check whether we'd collide with diagonal static wall
		var exitTile = controller.GetTile(dest);
		// The static tile of dest is asked whether the mover may enter it, which for a straight
		// move is simply the neighbour cell.
		if (!exitTile.staticTile.CanOtherMoveIntoSelf(mover)) {
			// we'd collide with the wall, so move to an adjacent open tile
			if (direction == TileDirection._0rd0) {
				if (travelDir == IntVector2.right) {
					dest = tileGridPosition + IntVector2.up;
				}
				if (travelDir == IntVector2.down) {
					dest = tileGridPosition + IntVector2.left;
				}
			} else if (direction == TileDirection._ur00) {
				if (travelDir == IntVector2.up) {
					dest = tileGridPosition + IntVector2.left;
				}
				if (travelDir == IntVector2.right) {
					dest = tileGridPosition + IntVector2.down;
				}
			} else if (direction == TileDirection._u00l) {
				if (travelDir == IntVector2.up) {
					dest = tileGridPosition + IntVector2.right;
				}
				if (travelDir == IntVector2.left) {
					dest = tileGridPosition + IntVector2.down;
				}
			} else if (direction == TileDirection._00dl) {
				if (travelDir == IntVector2.left) {
					dest = tileGridPosition + IntVector2.up;
				}
				if (travelDir == IntVector2.down) {
					dest = tileGridPosition + IntVector2.right;
				}
			}
		}
		return dest;
	}

	/// <summary>
	/// Gives the orthogonal cell a move passes through, and it matches the fallback in ExitTo. It
	/// also accepts the diagonal travel directions, for example _0rd0 with downLeft gives left.
	/// Inputs it does not handle return this tile.
	/// </summary>
	public IntVector2 GetIntermediateTile(IntVector2 travelDir) {
		IntVector2 intermediate = tileGridPosition;
		if (direction == TileDirection._0rd0) {
			if (travelDir == IntVector2.up) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.left) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.right) {
				intermediate = tileGridPosition + IntVector2.up;
			}
			if (travelDir == IntVector2.down) {
				intermediate = tileGridPosition + IntVector2.left;
			}
			if (travelDir == IntVector2.downLeft) {
				intermediate = tileGridPosition + IntVector2.left;
			}
			if (travelDir == IntVector2.upRight) {
				intermediate = tileGridPosition + IntVector2.up;
			}
		} else if (direction == TileDirection._ur00) {
			if (travelDir == IntVector2.up) {
				intermediate = tileGridPosition + IntVector2.left;
			}
			if (travelDir == IntVector2.left) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.right) {
				intermediate = tileGridPosition + IntVector2.down;
			}
			if (travelDir == IntVector2.down) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.downRight) {
				intermediate = tileGridPosition + IntVector2.down;
			}
			if (travelDir == IntVector2.upLeft) {
				intermediate = tileGridPosition + IntVector2.left;
			}
		} else if (direction == TileDirection._u00l) {
			if (travelDir == IntVector2.up) {
				intermediate = tileGridPosition + IntVector2.right;
			}
			if (travelDir == IntVector2.left) {
				intermediate = tileGridPosition + IntVector2.down;
			}
			if (travelDir == IntVector2.right) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.down) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.downLeft) {
				intermediate = tileGridPosition + IntVector2.down;
			}
			if (travelDir == IntVector2.upRight) {
				intermediate = tileGridPosition + IntVector2.right;
			}
		} else if (direction == TileDirection._00dl) {
			if (travelDir == IntVector2.up) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.left) {
				intermediate = tileGridPosition + IntVector2.up;
			}
			if (travelDir == IntVector2.right) {
				intermediate = tileGridPosition + travelDir;
			}
			if (travelDir == IntVector2.down) {
				intermediate = tileGridPosition + IntVector2.right;
			}
			if (travelDir == IntVector2.downRight) {
				intermediate = tileGridPosition + IntVector2.right;
			}
			if (travelDir == IntVector2.upLeft) {
				intermediate = tileGridPosition + IntVector2.up;
			}
		}
		return intermediate;
	}
}
