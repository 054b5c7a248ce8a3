/*
 * Holds serialized challenge data as maps, then categories, then separate Regular and Goofy
 * challenge lists, and sums completed and total counts up that chain for a given stance.
 * ChallengeDatabase is a ScriptableObject fetched lazily from Resources under the name
 * "ChallengeDatabase" and cached in a static field. Its UnloadUnusedAssets walks every map
 * challenge and every tutorial and calls Unload on each, except the one that the running
 * ChallengeManager or TutorialManager currently holds.
 */
using System.Collections.Generic;
using System.Linq;
using SkaterXL.Core;
using UnityEngine;
using Malee;

[System.Serializable]
public class MapChallenges
{
    [Tooltip("Only as info in Inspector. Isn't actually used!")]
    public string MapName;
    public string mapHash;
    
    [Reorderable("categoryName")]
    public ChallengeCategories challengeCategories;

    public int ChallengeCount(Stance stance)
    {
        // Folds the per-category counts for the stance, starting from 0, so a map with no
        // categories reports 0; categories with 3 and 2 Regular challenges give 5 for
        // Stance.Regular.
        return challengeCategories.Aggregate(0, (count, category) => count + category.ChallengeCount(stance));
    }
    
    public int CompletedChallengeCount(Stance stance)
    {
        // Same fold as ChallengeCount, but each category counts only challenges whose
        // IsChallengeCompleted is true.
        return challengeCategories.Aggregate(0, (count, category) => count + category.CompletedChallengeCount(stance));
    }
}

[System.Serializable]
public class ChallengeCategories : ReorderableArray<ChallengeCategory>
{
    public ChallengeCategories(IEnumerable<ChallengeCategory> source) : base(source) { }
}

[System.Serializable]
public class ChallengeCategory
{
    public string categoryName;
    
    [Reorderable("replayFilePath")]
    public ChallengeList regularChallenges = new ChallengeList();
    
    [Reorderable("replayFilePath")]
    public ChallengeList goofyChallenges = new ChallengeList();

    /// <summary>
    /// Picks the list for the stance; any value other than Regular or Goofy lands in default and
    /// counts both lists together.
    /// </summary>
    public int ChallengeCount(Stance stance)
    {
        switch (stance) {
            case Stance.Regular:
                return regularChallenges.Count;
            case Stance.Goofy:
                return goofyChallenges.Count;
            default:
                return goofyChallenges.Count + regularChallenges.Count;
        }
    }
    
    /// <summary>
    /// Mirrors ChallengeCount's stance choice, filtering each list to completed challenges before
    /// counting, so a combined stance gives the sum of both filtered lists.
    /// </summary>
    public int CompletedChallengeCount(Stance stance)
    {
        switch (stance) {
            case Stance.Regular:
                return regularChallenges.Where(c => c.IsChallengeCompleted).Count();
            case Stance.Goofy:
                return goofyChallenges.Where(c => c.IsChallengeCompleted).Count();
            default:
                return goofyChallenges.Where(c => c.IsChallengeCompleted).Count() +
                       regularChallenges.Where(c => c.IsChallengeCompleted).Count();
        }
    }
}

[System.Serializable] public class ChallengeList : ReorderableArray<ChallengeInfo>
{
    public ChallengeList() { }
    public ChallengeList(IEnumerable<ChallengeInfo> source) : base(source) { }
}
    

/// <summary>
/// Scriptable object for storing challenges
/// </summary>
public class ChallengeDatabase : ScriptableObject
{
    private static ChallengeDatabase _instance;
    /// <summary>
    /// Loads the asset on first access and reuses it afterwards; Resources.Load returns null when
    /// no asset is found, so in that case each later access tries the load again.
    /// </summary>
    public static ChallengeDatabase Instance
    {
        get
        {   
            if(_instance == null)
                _instance = Resources.Load<ChallengeDatabase>("ChallengeDatabase");
            return _instance;
        }
    }
    
    /// <summary>
    /// All challenges accessible on maps
    /// </summary>
    public List<MapChallenges> MapChallenges;

    /// <summary>
    /// All challenges accessible in challenge park
    /// </summary>
    /// Challenge Park has no MapInfo! 
    [Reorderable] public TutorialInfosList Tutorials;

    /// <summary>
    /// Frees the loaded data of every challenge and tutorial so they can be loaded again on demand,
    /// while leaving the active one loaded so it is not pulled out from under the running manager.
    /// </summary>
    public void UnloadUnusedAssets()
    {
        foreach(var map in MapChallenges)
        {
            foreach(var cat in map.challengeCategories)     
            {
                foreach (var c in cat.goofyChallenges)
                {
                    // The challenge is kept only when a ChallengeManager exists, has a current
                    // challenge, and that challenge is this entry; with no manager, every entry is
                    // unloaded.
                    if (MonoBehaviourSingleton<ChallengeManager>.Instance != null &&
                        MonoBehaviourSingleton<ChallengeManager>.Instance.currentChallenge != null &&
                        MonoBehaviourSingleton<ChallengeManager>.Instance.currentChallenge == c)
                        continue;
                    
                    c.Unload();
                }

                // Regular-stance lists go through the same skip-the-current-challenge check as the
                // Goofy lists above.
                foreach (var c in cat.regularChallenges)
                {
                    if (MonoBehaviourSingleton<ChallengeManager>.Instance != null &&
                        MonoBehaviourSingleton<ChallengeManager>.Instance.currentChallenge != null &&
                        MonoBehaviourSingleton<ChallengeManager>.Instance.currentChallenge == c)
                        continue;
                    
                    c.Unload();
                }
            }
        }
        
        // Tutorials use the same rule, comparing against the current tutorial of the
        // TutorialManager's exercise controller.
        foreach(var c in Tutorials)     
        {
            if (MonoBehaviourSingleton<TutorialManager>.Instance != null &&
                MonoBehaviourSingleton<TutorialManager>.Instance.exerciseController.currentTutorial != null &&
                MonoBehaviourSingleton<TutorialManager>.Instance.exerciseController.currentTutorial == c)
                continue;
            
            c.Unload();
        }
    }
}
