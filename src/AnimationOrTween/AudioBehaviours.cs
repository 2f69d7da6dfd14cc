using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Whether the tween will play forward, backwards, or toggle based on its current state.
	/// </summary>
	
	public enum Direction
	{
		/// <summary>
		/// The signed values mirror the play direction: -1 plays backwards, 1 plays forwards, and 0
		/// toggles from the current state.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
	
	/// <summary>
	/// What to do if the target game object is initially disabled?
	/// </summary>
	
	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
	
	/// <summary>
	/// Whether the target game object should be disabled when the tween finishes.
	/// </summary>
	
	public enum DisableCondition
	{
		/// <summary>
		/// Follows the same sign convention as Direction, so a disable condition can be compared
		/// directly with the direction just played.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
	
	/// <summary>
	/// Causes the tween to activate.
	/// </summary>
	
	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
namespace DeadMosquito.AndroidGoodies
{
	public enum ImageFormat
	{
		PNG = 0,
		JPEG = 1
	}
	
	public enum ImageResultSize
	{
		Original = 0,
		/// <summary>
		/// Each nonzero value is itself the size limit, so casting to int yields the cap; Original
		/// (0) means no limit.
		/// </summary>
		Max256 = 256,
		Max512 = 512,
		Max1024 = 1024
	}

	public enum AGDialogTheme
	{
		/// <summary>
		/// Default is -1 so that Light and Dark can keep 0 and 1.
		/// </summary>
		Default = -1,
		Light = 0,
		Dark = 1
	}

}

public enum AudioPickSubItemMode
{
	/// <summary>
	/// The explicit values fix each mode's number, so reordering or inserting entries keeps stored
	/// settings valid.
	/// </summary>
	Disabled = 0,
	Random = 1,
	RandomNotSameTwice = 2,
	Sequence = 3,
	SequenceWithRandomStart = 4,
	AllSimultaneously = 5,
	TwoSimultaneously = 6,
	StartLoopSequenceWithFirst = 7,
	RandomNotSameTwiceOddsEvens = 8
}

public enum AudioSubItemType
{
	Clip,
	Item
}

internal interface ISingletonMonoBehaviour
{
	bool isSingletonObject { get; }
}

public interface IRegisteredComponent
{
	System.Type GetRegisteredComponentBaseClassType();
}
