/*
 * Tricks of several kinds group into combos, and landed combos group into a line. The TrickManager
 * singleton holds the current combo and line. Ending a combo raises onComboEnded, then either
 * appends the combo to the line and raises onLineUpdate or, after a bail, starts a new line
 * without raising an event.
 */
using System;
using System.Collections.Generic;

public abstract class Trick
{
	public float duration;
	public float distance;
}

public class AirTrick : Trick
{
	public enum FlipDirection
	{
		None,
		Kickflip,
		Heelflip
	}

	public enum ReleaseType
	{
		OnBoard
	}

	public bool HasPopped;
	public ReleaseType releaseType;
	public float airHeight;
	public float horizontalJumpDistance;
	public float verticalJumpDistance;
	public int boardFlip;
	public int boardSpin;
	public int bodySpin;

	public int boardFlipCount => Math.Abs(boardFlip);

	/// <summary>
	/// A positive boardFlip reads as Kickflip and a negative one as Heelflip; for example, -2 gives
	/// Heelflip with a count of 2.
	/// </summary>
	public FlipDirection boardFlipDirection => boardFlip > 0 ? FlipDirection.Kickflip : (boardFlip < 0 ? FlipDirection.Heelflip : FlipDirection.None);

	public int boardSpinDegrees => Math.Abs(boardSpin);

	public int bodySpinDegrees => Math.Abs(bodySpin);

	public bool IsVarialVariation => boardFlip != 0 && boardSpin != 0;

	public bool IsSameFlipTrick(AirTrick other, bool compareBodySpin)
	{
		// Flip and spin must match in sign as well as size, so a kickflip never matches a
		// heelflip; body spin is compared only when asked.
		return other != null && boardFlip == other.boardFlip && boardSpin == other.boardSpin && (!compareBodySpin || bodySpin == other.bodySpin);
	}
}

public enum GrindType
{
}

public class GrindSegment
{
	public GrindType grindType;
	public float distance;
}

public class Grind : Trick
{
	public List<GrindSegment> segments = new List<GrindSegment>();

	public GrindSegment LongestSegment
	{
		get
		{
			GrindSegment longest = null;
			foreach (GrindSegment segment in segments)
			{
				if (longest == null || segment.distance > longest.distance)
				{
					longest = segment;
				}
			}
			return longest;
		}
	}
}

public class Manual : Trick
{
}

public class PowerSlide : Trick
{
}

public class TrickCombo
{
	public List<Trick> Tricks = new List<Trick>();

	public bool Landed { get; set; }
}

public class TrickLine
{
	public List<TrickCombo> TrickCombos = new List<TrickCombo>();
}

public class TrickManager : MonoBehaviourSingleton<TrickManager>
{
	public Action<TrickCombo> onComboEnded;

	public Action<TrickLine> onLineUpdate;

	public TrickCombo currentCombo = new TrickCombo();

	public TrickLine currentLine = new TrickLine();

	// A landed combo extends the line; a bailed one ends it.
	public void EndCombo(bool landed)
	{
		TrickCombo combo = currentCombo;
		combo.Landed = landed;
		// A fresh combo is set before listeners run, so the combo handed to them is no longer the
		// current one.
		currentCombo = new TrickCombo();
		onComboEnded?.Invoke(combo);
		if (landed)
		{
			currentLine.TrickCombos.Add(combo);
			onLineUpdate?.Invoke(currentLine);
		}
		else
		{
			currentLine = new TrickLine();
		}
	}
}
