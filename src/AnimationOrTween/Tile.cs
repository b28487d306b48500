using System;

namespace AnimationOrTween
{
	/// <summary>
	/// Reverse is -1 and Forward is 1 around Toggle at 0, so the sign of a value gives the play
	/// direction.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}

namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}

namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}

namespace AnimationOrTween
{
	public enum Trigger
	{
		OnClick = 0,
		OnHover = 1,
		OnPress = 2,
		OnHoverTrue = 3,
		OnHoverFalse = 4,
		OnPressTrue = 5,
		OnPressFalse = 6,
		OnActivate = 7,
        OnActivateTrue = 8,
        OnActivateFalse = 9,
		OnDoubleClick = 10,
		OnSelect = 11,
		OnSelectTrue = 12,
		OnSelectFalse = 13,
	}
}
/// <summary>
/// Numbers are explicit and grouped with gaps, with boulders at 10, diamonds at 15-18 and creatures
/// from 40. A new id takes a free value without shifting existing ones.
/// </summary>
public enum TileId
{
    Player = 0,
    Empty = 1,
    Dirt = 2,
    Wall = 3,

    Wall_Destruct = 4,
    End = 5,
    EndClosed = 6,
    Slant = 7,

    Boulder = 10,
    BoulderUnpushable = 11,

    Diamond_Blue = 15,
    Diamond_Yellow = 16,
    Diamond_Green = 17,
    Diamond_Red = 18,

    Teleport_Blue = 25,
    Token = 26,
    DynamiteStick = 27,
    MagicWall = 28,
    Teleport_Red = 29,
    Token_Reward = 30,
    Token_Purchase = 31,

    FireFly = 40,
    OniDemonVertical = 41,
    ButterFly = 42,
    JadeDragon = 43,
    JadeDragonBody = 44,
    OniDemon = 45,
    Sumo = 46,

    Amoeba = 47,
    AmoebaBody = 48,
    Miasma = 49,
    AmoebaGlop = 50,
    Bat = 51,
    Ghost = 52,
    GhostSpawn = 53,

    StopTime = 71,
    Score2x = 72,
    Dynamite = 73,
    FreeFloat = 74,

    TutorialTrigger = 75,
    Premium = 76
}
/// <summary>
/// The implicit values run from 0 to 16, and member order sets them. Each letter is one bit (l = 1,
/// d = 2, r = 4, u = 8), so _0rd0 is 6 and _urdl is 15.
/// </summary>
public enum TileDirection
{
    //								LIFT		UP		RIGHT	DOWN
    _0000   ,               //		-			-		-		-
    _000l   ,               //		l			-		-		-
    _00d0   ,               //		-			-		-		d
    _00dl   ,               //		l			-		-		d
    _0r00   ,               //		-			-		r		-
    _0r0l   ,               //		l			-		r		-
    _0rd0   ,               //		-			-		r		d
    _0rdl   ,               //		l			-		r		d
    _u000   ,               //		-			u		-		-
    _u00l   ,               //		l			u		-		-
    _u0d0   ,               //		-			u		-		d
    _u0dl   ,               //		l			u		-		d
    _ur00   ,               //		-			u		r		-
    _ur0l   ,               //		l			u		r		-
    _urd0   ,               //		-			u		r		d
    _urdl   ,               //		l			u		r		d
    /// <summary>
    /// This is 16, the next bit on its own, and not 15 plus a flag: masking it with the four
    /// direction bits gives 0.
    /// </summary>
    _urdlh  ,               //		l && h		u		r		d
}
public enum PanTarget
{
    TitleScreen,
    WorldSelect,
    LevelSelect,
    Player,
    FreeFloat
}
public enum AdLocation
{
    BannerBottom,
    BannerTop,
    FullScreen
}
namespace LitJson
{
	internal enum ParserToken
	{
		/// <summary>
		/// Starting at 65536 places every token above the largest char value, 65535, so tokens and
		/// characters can share one int range.
		/// </summary>
		None = 65536,
		Number,
		True,
		False,
		Null,
		CharSeq,
		Char,
		Text,
		Object,
		ObjectPrime,
		Pair,
		PairRest,
		Array,
		ArrayPrime,
		Value,
		ValueRest,
		String,
		End,
		Epsilon
	}
}

namespace LitJson
{
	internal enum Condition {
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}


namespace LitJson
{
	/// <summary>
	/// None is 0, so an unset JsonToken reads as None.
	/// </summary>
	public enum JsonToken 
	{
		None,

		ObjectStart,
		PropertyName,
		ObjectEnd,
		ArrayStart,
		ArrayEnd,
		Int,
		Long,
		Double,
		String,
		Boolean,
		Null
	}
}



namespace LitJson
{
	/// <summary>
	/// None is 0, so a default JsonType reads as None.
	/// </summary>
	public enum JsonType 
	{
		None,
		
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}

}

namespace SimpleJSON {
	/// <summary>
	/// The values are explicit, so reordering the members does not change the number each tag
	/// stands for.
	/// </summary>
	public enum JSONBinaryTag {
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}




namespace LitJson
{
	/// <summary>
	/// The object-based forms serve types known only at runtime, and the generic forms serve typed
	/// callers.
	/// </summary>
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
	
	internal delegate object ImporterFunc (object input);
	public delegate TValue ImporterFunc<TJson,TValue> (TJson input);
}



namespace LitJson
{
    internal struct PropertyMetadata {
		/// <summary>
		/// IsField tells which kind of member Info holds, a field or a property.
		/// </summary>
		public System.Reflection.MemberInfo Info;
		public bool		IsField;
		public System.Type    Type;
	}
}

namespace LitJson
{
	// Base interface for JsonData
	/// <summary>
	/// Generic interface representing <see cref="JsonData"/> that acts as a wrapper
	/// for data structures and primitives to be used in JSON serialization.
	/// </summary>
	/// <remarks>
	/// <para>
	/// A wrapper implementing this interface is able to marshall data between it and JSON text 
	/// using <see cref="JsonMapper"/>. Implementing classes are free to define how custom data 
	/// structures or specially crafted primitive data are marshalled into and out of <see cref="JsonData"/> 
	/// and thus are capable of transforming them into JSON text. 
	/// </para>
	/// </remarks>
	public interface IJsonWrapper : 
		System.Collections.IList, System.Collections.ICollection, System.Collections.IDictionary, System.Collections.IEnumerable, System.Collections.Specialized.IOrderedDictionary {

		bool IsArray { get; }
		bool IsBoolean { get; }
		bool IsDouble { get; }
		bool IsInt { get; }
		bool IsLong { get; }
		bool IsObject { get; }
		bool IsString { get; }

		bool GetBoolean ();
		double GetDouble ();
		int GetInt ();
		JsonType GetJsonType ();
		long GetLong ();
		string GetString ();
		
		void SetBoolean (bool val);
		void SetDouble (double val);
		void SetInt (int val);
		void SetJsonType (JsonType type);
		void SetLong (long val);
		void SetString (string val);

		string ToJson ();
		void ToJson (JsonWriter writer);
	}
}







namespace LitJson
{
	/// <summary>
	/// Generic type of a function that returns an instance of <see cref="IJsonWrapper"/>.
	/// </summary>
	/// <returns>A wrapped value as an object over <see cref="IJsonWrapper"/>.</returns>
	public delegate IJsonWrapper WrapperFactory ();
}
