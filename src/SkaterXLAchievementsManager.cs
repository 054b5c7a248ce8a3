/*
 * Turns gameplay into achievement progress for the console achievement system. Awake subscribes to
 * gameplay events, combo endings and trick line updates, and OnDestroy removes the same handlers.
 * Update samples board movement every fourth frame to build up travel distance, while landed
 * combos are checked against thresholds and their grind and manual totals are collected.
 * Fractional totals are kept in remainder fields and only whole units are reported. Every report
 * goes through UpdateAchievement, and each completed achievement other than TrophyHunter adds one
 * step to TrophyHunter.
 */
using System.Collections.Generic;
using UnityEngine;
using BFS.ConsoleManagers.Achievements;
using BFS.ConsoleManagers.User;
using System.Linq;

public class SkaterXLAchievementsManager : MonoBehaviour
{
    public static SkaterXLAchievementsManager Instance { get; private set; }
    
    /// <summary>
    /// Each entry is an AchievementData with an ID, a title and a target total (the fifth
    /// argument); an achievement with a total of 1 completes on its first unlock.
    /// </summary>
    static class SkaterXLAchievement
    {
        private static AchievementData GetAchievement(int a_ID, string a_Title, string a_DescriptionUnlocked, string a_DescriptionLocked, int a_Total,
                                                 string a_GooglePlayGamesID, string a_SteamID, string a_AppleGameCenterID)
        {
	        return new AchievementData(a_ID, a_Title,a_DescriptionUnlocked, a_DescriptionLocked, a_Total, a_GooglePlayGamesID, a_SteamID, a_AppleGameCenterID);
	    }


		/// <summary>
		/// Its total of 21 equals the number of other achievements listed below, and
		/// OnAchievementCompleted adds one step to it each time one of them completes.
		/// </summary>
		public static readonly AchievementData TrophyHunter = GetAchievement(1,"Trophy Hunter", "", "", 21, "", "", "");

		public static readonly AchievementData TotalGrindDistance = GetAchievement(2, "Out here grindin'", "", "", 1000, "", "", "");
		public static readonly AchievementData TotalManualDuration = GetAchievement(3, "Who needs 4 wheels", "", "", 60 * 60, "", "", "");
		public static readonly AchievementData GrindDistance = GetAchievement(4, "Ungrindable", "", "", 1, "", "", "");
		public static readonly AchievementData ManualDistance = GetAchievement(5, "Ultimate Balance", "", "", 1, "", "", "");
		public static readonly AchievementData PowerSlideDistance = GetAchievement(6, "Flatspots of hell", "", "", 1, "", "", "");
		public static readonly AchievementData TotalTravelDistance = GetAchievement(7, "Around the world", "", "", 40075017, "", "", "");
		public static readonly AchievementData AirHeight = GetAchievement(8, "Pro Skater XL", "", "", 1, "", "", "");
		public static readonly AchievementData DropHeight = GetAchievement(9, "Dropping Jaws", "", "", 1, "", "", "");
		public static readonly AchievementData AirDistance = GetAchievement(10, "NOT SCIENTIFICALLY POSSIBLE", "", "", 1, "", "", "");
		public static readonly AchievementData MongoPush = GetAchievement(11, "Mongo Pusher", "", "", 100, "", "", "");
		public static readonly AchievementData FinishedTutorial = GetAchievement(12, "Finish all Tutorial", "", "", 1, "", "", "");
		public static readonly AchievementData ChangedGear = GetAchievement(13, "Fashion Expert", "", "", 20, "", "", "");
		public static readonly AchievementData ReplayEdited = GetAchievement(14, "Filmer", "", "", 1, "", "", "");
		public static readonly AchievementData Birbman = GetAchievement(15, "Birbman", "", "", 1, "", "", "");
		public static readonly AchievementData BailCount = GetAchievement(16, "Indestructable", "", "", 1000, "", "", "");
		public static readonly AchievementData TreflipLine = GetAchievement(17, "Treflip Master", "", "", 1, "", "", "");
		public static readonly AchievementData UniqueFlipsCombo = GetAchievement(18, "Technical Wizardry", "", "", 1, "", "", "");
		public static readonly AchievementData UniqueGrindsLine = GetAchievement(19, "All the grinds", "", "", 1, "", "", "");
		public static readonly AchievementData FlipToGrind = GetAchievement(20, "Flip in...", "", "", 1, "", "", "");
		public static readonly AchievementData GrindToGrind = GetAchievement(21, "Grind to Grind", "", "", 1, "", "", "");
		public static readonly AchievementData Kickflip = GetAchievement(22, "Do a Kickflip", "", "", 1, "", "", "");

        /// <summary>
        /// Builds a new list on every access, holding all 21 achievements other than TrophyHunter.
        /// </summary>
        public static List<AchievementData> AchievementsRequiredForTrophyHunter
		{
			get
			{
				return new List<AchievementData>() {
					TotalGrindDistance,
					TotalManualDuration,
					GrindDistance,
					ManualDistance,
					PowerSlideDistance,
					TotalTravelDistance,
					AirHeight,
					DropHeight,
					AirDistance,
					MongoPush,
					FinishedTutorial,
					ChangedGear,
					ReplayEdited,
					Birbman,
					BailCount,
					TreflipLine,
					UniqueFlipsCombo,
					UniqueGrindsLine,
					FlipToGrind,
					GrindToGrind,
					Kickflip
				};
			}
		}
    }
	
	/// <summary>
	/// Thresholds that trick measurements are compared against with &gt;=; the uniqueness and
	/// treflip counts apply to whole combos or lines, not single tricks.
	/// </summary>
	private float AchievementGrindDistance { get; } = 40f;
	private float AchievementManualDistance { get; } = 100f;
	private float AchievementPowerslideDistance { get; } = 20f;
	private float AchievementAirHeight  { get; } = 10f;
	private float AchievementAirDistance  { get; } = 50f;
	private float AchievementDropDistance  { get; } = 5f;
	private float AchievementInactivity { get; } = 60 * 60; //One hour
	private float AchievementUniqueFlipsCombo { get; } = 3;
	private int AchievementTresInLineCount { get; } = 10;
	private int AchievementUniqueGrindCount { get; } = 5;

	void Awake()
	{
		//Assign delegates
		AchievementsManager.OnAchievementCompleted += OnAchievementCompleted;

		Instance = this;
		
		MonoBehaviourSingleton<EventManager>.Instance.onGPEvent += OnGPEvent;
		MonoBehaviourSingleton<TrickManager>.Instance.onComboEnded += OnTrickCombo;
		MonoBehaviourSingleton<TrickManager>.Instance.onLineUpdate += OnTrickLineUpdate;

		// Seeds the last position so the first sampled delta measures real movement instead of a
		// jump from the origin.
		lastBoardPos = MonoBehaviourSingleton<PlayerController>.Instance.boardController.boardTransform.position;
	}

	void OnDestroy()
	{
		AchievementsManager.OnAchievementCompleted -= OnAchievementCompleted;
		MonoBehaviourSingleton<EventManager>.Instance.onGPEvent -= OnGPEvent;
		MonoBehaviourSingleton<TrickManager>.Instance.onComboEnded -= OnTrickCombo;
		MonoBehaviourSingleton<TrickManager>.Instance.onLineUpdate -= OnTrickLineUpdate;
	}
	
	/// <summary>
	/// Time of the last travel flush; Update compares against it to report at least once a minute
	/// while movement continues.
	/// </summary>
	private float lastTravelDistanceUpdate;
	/// <summary>
	/// Unreported travel distance; only its whole part is sent, and the fraction carries over.
	/// </summary>
	private float accumulatedTravelDistance;

	/// <summary>
	/// Fractions left over from grind distance and manual duration, carried between combos so that
	/// small amounts still add up.
	/// </summary>
	private float grindDistanceFloatRest;
	private float manualDurationFloatRest;
	
	private Vector3 lastBoardPos;

	void Update()
	{
		// Runs on one frame in four; because lastBoardPos is updated only on these frames, each
		// delta covers the whole gap since the last sample.
		if (Time.frameCount % 4 != 0)
			return;
		
		Vector3 positionDelta = MonoBehaviourSingleton<PlayerController>.Instance.boardController.boardTransform.position - lastBoardPos;
	
		// While the skater is bailed, movement is not added, but lastBoardPos is still moved on
		// below, so bail travel is dropped instead of being added later.
		if (!MonoBehaviourSingleton<PlayerController>.Instance.respawn.bail.bailed)
		{
			accumulatedTravelDistance += positionDelta.magnitude;
			
			// Flushes after 60 seconds or past 100 accumulated; 100.4 reports 100 and keeps 0.4.
			if (Time.time - lastTravelDistanceUpdate >= 60 || accumulatedTravelDistance > 100)
			{
				UpdateTravelDistanceProgress();
			}
		}

		lastBoardPos = MonoBehaviourSingleton<PlayerController>.Instance.boardController.boardTransform.position;
	}
	
	void OnDisable()
	{
		// Sends any whole units still held so they are not lost when the component is disabled.
		UpdateTravelDistanceProgress();	
	}
	
	private void OnGPEvent(SkaterXL.Data.GPEvent gpEvent)
	{
		if (gpEvent is SkaterXL.Data.BailEvent)
		{
			DidBail();
		}
		else if (gpEvent is SkaterXL.Data.RespawnEvent)
		{
			// A respawn moves the board at once, so the position is reset to keep that jump out of
			// travel distance.
			lastBoardPos = MonoBehaviourSingleton<PlayerController>.Instance.boardController.boardTransform.position;
		}
		else if (gpEvent is SkaterXL.Data.PushEvent && ((SkaterXL.Data.PushEvent)gpEvent).mongoPush)
		{
			PushedMongo();
		}
	}

	private void OnTrickCombo(TrickCombo combo)
	{
		// Unlanded combos count toward nothing, including the grind and manual totals.
		if (!combo.Landed)
		{
			return;
		}

		float duration = 0f;
		float totalGrindDistance = 0f;
		List<AirTrick> uniqueFlipTricks = new List<AirTrick>();

		for (int i = 0; i < combo.Tricks.Count; i++)
		{
			Trick trick = combo.Tricks[i];
			if (trick is AirTrick)
			{
				AirTrick aTrick = trick as AirTrick;
				if (aTrick.airHeight >= AchievementAirHeight)
				{
					UnlockAchievement(SkaterXLAchievement.AirHeight);
				}
				if (aTrick.horizontalJumpDistance >= AchievementAirDistance)
				{
					UnlockAchievement(SkaterXLAchievement.AirDistance);
				}
				//This is negative for drop height
				if (-aTrick.verticalJumpDistance >= AchievementDropDistance)
				{
					UnlockAchievement(SkaterXLAchievement.DropHeight);
				}
				// Only popped tricks with a board flip count toward the combo's unique flips,
				// using a linear IsSameFlipTrick check against those already collected.
				if (aTrick.HasPopped && aTrick.boardFlip != 0)
				{
					bool contains = false;
					foreach(AirTrick uniqueFlip in uniqueFlipTricks)
					{
						if (uniqueFlip.IsSameFlipTrick(aTrick, false))
						{
							contains = true;
							break;
						}
					}

					if (!contains)
					{
						uniqueFlipTricks.Add(aTrick);
					}
					
					//Check next one
					if (i + 1 < combo.Tricks.Count && combo.Tricks[i + 1] is Grind && (combo.Tricks[i + 1] as Grind).distance > .2f)
					{
						UnlockAchievement(SkaterXLAchievement.FlipToGrind);
					}
				}

				// Requires exactly 900 degrees of body spin; any other value does not count.
				if (aTrick.bodySpinDegrees == 900)
				{
					UnlockAchievement(SkaterXLAchievement.Birbman);
				}
			}
			
			if (trick is Grind)
			{
				Grind gTrick = trick as Grind;
				if (gTrick.distance >= AchievementGrindDistance)
				{
					UnlockAchievement(SkaterXLAchievement.GrindDistance);
				}
				totalGrindDistance += gTrick.distance;
				
				//Check while some trick before
				if (i + 2 < combo.Tricks.Count)
				{
					AirTrick aTrick = combo.Tricks[i + 1] as AirTrick;
					Grind gTrickNext = combo.Tricks[i + 2] as Grind;
					//Done some trick before (pop in)
					if (aTrick != null && gTrickNext != null && aTrick.HasPopped)
					{
						UnlockAchievement(SkaterXLAchievement.GrindToGrind);
					}
				}
			}

			if (trick is Manual)
			{
				Manual mTrick = trick as Manual;
				// Manual durations from the whole combo are summed and sent once, after the loop.
				duration += mTrick.duration;
				if (mTrick.distance >= AchievementManualDistance)
				{
					UnlockAchievement(SkaterXLAchievement.ManualDistance);
				}
			}
			
			if (trick is PowerSlide)
			{
				PowerSlide pTrick = trick as PowerSlide;
				if (pTrick.distance >= AchievementPowerslideDistance)
				{
					UnlockAchievement(SkaterXLAchievement.PowerSlideDistance);
				}
			}
		}
		
		// With the threshold of 3, three flips that differ by IsSameFlipTrick unlock this.
		if (uniqueFlipTricks.Count >= AchievementUniqueFlipsCombo)
		{
			UnlockAchievement(SkaterXLAchievement.UniqueFlipsCombo);
		}

		ManualedForDuration(duration);
		GrindedDistance(totalGrindDistance);

		//Check whole line (Needs to be a last try)
		if (combo.Tricks.Count == 1 && combo.Tricks[0] is AirTrick kickflip)
		{
			//Kickflip only
			if (kickflip.boardFlipCount == 1 && kickflip.boardFlipDirection == AirTrick.FlipDirection.Kickflip && kickflip.bodySpin == 0 && kickflip.boardSpin == 0)
			{
				UnlockAchievement(SkaterXLAchievement.Kickflip);
			}
		}
	}

	void OnTrickLineUpdate(TrickLine line)
	{
		// The query is lazy, so Count() and the loop below each enumerate it.
		var airTricks = line.TrickCombos.SelectMany(c => c.Tricks.Select(t => t as AirTrick).Where(t => t != null));
		
		// The scan runs only when the line holds at least 10 air tricks, since fewer cannot reach
		// 10 in a row.
		if (airTricks.Count() >= AchievementTresInLineCount)
		{
			//Treflip
			int tfCount = 0;
			foreach (AirTrick flipTrick in airTricks)
			{

				// A treflip here is a varial kickflip with one flip and a 360 board spin; a popped
				// air trick whose release is not OnBoard resets the run, and other tricks leave it
				// unchanged.
				if (flipTrick.IsVarialVariation && flipTrick.boardFlipDirection == AirTrick.FlipDirection.Kickflip &&
				    flipTrick.boardFlipCount == 1 && flipTrick.boardSpinDegrees == 360)
				{
					tfCount++;
				}
				else if (flipTrick.HasPopped && flipTrick.releaseType != AirTrick.ReleaseType.OnBoard)
				{
					tfCount = 0;
				}

				// Stops once 10 in a row are reached, so a later reset cannot clear the run.
				if (tfCount >= AchievementTresInLineCount)
				{
					break;
				}
				
			}
			
			if (tfCount >= AchievementTresInLineCount)
			{
				UnlockAchievement(SkaterXLAchievement.TreflipLine);
			}
			
		}
		
		//Grinds
		var grindTricks = line.TrickCombos.SelectMany(c => c.Tricks.Select(t => t as Grind).Where(t => t != null));
		// Each grind is judged by its longest segment; grinds without one are dropped, and 5
		// distinct grind types across the line unlock the achievement.
		var grindSegments = grindTricks.Select(t => t.LongestSegment).Where(s => s != null);
		int uniqueGrindCount = grindSegments.Select(s => s.grindType).Distinct().Count();

		if (uniqueGrindCount >= AchievementUniqueGrindCount)
		{
			UnlockAchievement(SkaterXLAchievement.UniqueGrindsLine);
		}
	}
	
	public void DidChangeGear()
	{
		UpdateAchievement(SkaterXLAchievement.ChangedGear, 1);
	}
	
	private void DidBail()
	{
		UpdateAchievement(SkaterXLAchievement.BailCount, 1);
	}
	
	private void PushedMongo()
	{
		UpdateAchievement(SkaterXLAchievement.MongoPush, 1);
	}
	
	/// <summary>
	/// Reports the whole part and keeps the fraction; with 123.7 stored, 123 is sent and 0.7
	/// remains. The timer restarts even when the whole part is 0, and UpdateAchievement ignores a
	/// report of 0.
	/// </summary>
	private void UpdateTravelDistanceProgress()
	{
		lastTravelDistanceUpdate = Time.time;
		int intPart = Mathf.FloorToInt(accumulatedTravelDistance);
		accumulatedTravelDistance -= intPart;
		UpdateAchievement(SkaterXLAchievement.TotalTravelDistance, intPart);
	}
	
	public void GrindedDistance(float distance)
	{
		grindDistanceFloatRest += distance;
		
		// Strictly greater than 1, so a stored 1.0 waits for more; 2.6 sends 2 and keeps 0.6.
		if (grindDistanceFloatRest > 1)
		{
			int intPart = Mathf.FloorToInt(grindDistanceFloatRest);
			grindDistanceFloatRest -= intPart;
			UpdateAchievement(SkaterXLAchievement.TotalGrindDistance, intPart);
		}
	}

	public void ManualedForDuration(float duration)
	{
		manualDurationFloatRest += duration;
		
		// Same carry as GrindedDistance, in duration units; 1.5 sends 1 and keeps 0.5.
		if (manualDurationFloatRest > 1)
		{
			int intPart = Mathf.FloorToInt(manualDurationFloatRest);
			manualDurationFloatRest -= intPart;
			UpdateAchievement(SkaterXLAchievement.TotalManualDuration, intPart);
		}
	}
	
	public void FinishedTutorial()
	{
		UnlockAchievement(SkaterXLAchievement.FinishedTutorial);
	}
	
	public void EditedAndSavedReplay()
	{
		UnlockAchievement(SkaterXLAchievement.ReplayEdited);
	}
	
	/// <summary>
	/// Adds one step, which completes achievements whose total is 1.
	/// </summary>
	private void UnlockAchievement(AchievementData achievement)
	{
		UpdateAchievement(achievement, 1);
	}

	private void UpdateAchievement(AchievementData achievement, int valueToAdd)
	{
		// Achievements already completed, and reports of zero or less, are ignored before the
		// platform is called.
		if (AchievementsManager.Instance.HasCompletedAchievement(achievement))
		{
			return;
		}
		
		if (valueToAdd <= 0)
		{
			return;
		}
		
		// Failures from the platform call are logged instead of thrown, so the gameplay callbacks
		// that reach here keep running.
		try
		{
			AchievementsManager.Instance.UpdateAchievementProgress(ConsoleUserManager.Instance.PrimaryUser, achievement, valueToAdd);
		}
		catch
		{
			Debug.LogError("Error updating Achievement");
		}
	}
	
	private void OnAchievementCompleted(AchievementData achievement)
	{
		//Is trophy hunter
		if (achievement.m_ID == SkaterXLAchievement.TrophyHunter.m_ID)
		{
			return;
		}
		
		UpdateAchievement(SkaterXLAchievement.TrophyHunter, 1);
	}
}
