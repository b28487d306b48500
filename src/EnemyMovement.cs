/*
 * Four-way compass headings for enemies, with grid vectors and turning helpers.
 */
using UnityEngine;

public static class EnemyMovement {
	
	
	public enum Heading{
		None = 0,
		North,
		East,
		South,
		West
	}
	
	/// <summary>
	/// Indexed by the enum value, so the order must match Heading. North is +y and East is +x.
	/// </summary>
	static IntVector2[] HeadingVec = new IntVector2[]{new IntVector2(0,0), new IntVector2(0,1), new IntVector2(1,0), new IntVector2(0,-1), new IntVector2(-1,0)};				
	
	public static Heading GetRandomHeading(){
		//0 is none, so keep from 1 to 4;
		return (Heading)Random.Range(1, 5);	
	}
	
	public static IntVector2 GetVectorForHeading(Heading heading){
		return HeadingVec[(int)heading];
	}
	
	/// <summary>
	/// Wraps West to North. None steps to North.
	/// </summary>
	public static Heading ClockwiseHeading(Heading heading){
		heading = heading + 1;
		if( (int) heading > 4){
			heading = Heading.North;	
		}
		return heading;
	}

	/// <summary>
	/// Wraps North to West. None becomes -1, which also falls to West.
	/// </summary>
	public static Heading AntiClockwiseHeading(Heading heading){
		heading = heading - 1;
		if((int)heading <= 0){
			heading = Heading.West;	
		}
		return heading;
	}
		
	/// <summary>
	/// None, or any value outside the four headings, returns None.
	/// </summary>
	public static Heading OppositeHeading(Heading heading){
		Heading opHeading = Heading.None;
		switch(heading){
		case Heading.North:
			opHeading = Heading.South;
			break;
		case Heading.East:
			opHeading = Heading.West;
			break;
		case Heading.South:
			opHeading = Heading.North;
			break;
		case Heading.West:
			opHeading = Heading.East;
			break;	
		}
		return opHeading;
	}
	
}
