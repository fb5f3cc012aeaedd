/*
 * Tracks one level objective: its configured type and limits, kill and deploy counts, a failure
 * flag, and the on-screen summary of its targets. Deploy and kill events arrive through
 * OnUnitDeployed and OnEnemyKilled. Each updates param1CurrentValue or failed and posts
 * "OnObjectivePassed" or "OnObjectiveFailed" through NotificationCenterCS, with the objective
 * under the "Objective" key. The targets list is assigned only in clean, so clean must run before
 * Progress or the kill handlers are used with target-based types. TryOnEnemyKilled previews the
 * progress a kill would give without changing any state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Objective : IComparable{
	[SerializeField]	private string displayNameKey;
	[SerializeField]	private ObjectiveType type;
	/// <summary>
	/// Which meaning applies depends on Type: a deploy limit for ZOMBIE_DEPLOYED, a kill threshold
	/// for KILL_MORE_THAN, and a delay handed to TimeEventsManager for DESTROY_BEFORE_TIME.
	/// </summary>
	[SerializeField]	private int param1;//destroy before "param1" seconds
	[SerializeField]	private List<Entity> entities;//entidades que no puede usar(no_zombie_with_guns)
	[SerializeField]	private bool optional;
	private List<Entity> targets;
	/// <summary>
	/// Shared counter whose meaning depends on Type: deploys for ZOMBIE_DEPLOYED, matching kills
	/// for the kill types, and fully cleared groups for DESTROY_ORDER.
	/// </summary>
	protected int param1CurrentValue;
	/// <summary>
	/// Only ever 0 or 1 here: it marks that the DESTROY_BEFORE_TIME timer has already been
	/// registered.
	/// </summary>
	protected float timeCurrentValue;
	private bool failed = false;
	/// <summary>
	/// Maps a kill-order key to the entities in that group. OnEnemyKilled removes entities as they
	/// die, but emptied groups keep their key, so Keys.Count stays the total number of groups.
	/// </summary>
	private Dictionary<int, List<Entity>> orderedTargets = new Dictionary<int, List<Entity>>();//destroy in order

	public string DisplayNameKey {
		get {
			return displayNameKey;
		}
		set {
			displayNameKey = value;
		}
	}

	public ObjectiveType Type {
		get {
			return type;
		}
		set {
			type = value;
		}
	}

	public int Param1 {
		get {
			return param1;
		}
		set {
			param1 = value;
		}
	}

	public List<Entity> Entities {
		get {
			return entities;
		}
	}

	public bool Optional {
		get {
			return optional;
		}
		set {
			optional = value;
		}
	}

	public List<Entity> Targets {
		get {
			return targets;
		}
	}

	/// <summary>
	/// Sets the flag either way and posts the matching notification. OnEnemyKilled calls it with
	/// false to announce a passed DESTROY_ORDER.
	/// </summary>
	public void SetFailed (bool value)
	{
		failed = value;
		Hashtable notif = new Hashtable ();
		notif.Add ("Objective", this);

		if (failed) {
			NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectiveFailed", notif);
		} else {
			NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectivePassed", notif);
		}
	}

	public virtual bool Passed {
		get {
			switch (Type) {
			case ObjectiveType.KILL_ALL:
				return Progress >= 1f;
			case ObjectiveType.KILL_TARGETS:
				return Progress >= 1f;
			case ObjectiveType.KILL_MORE_THAN:
				return Progress >= 1f;
			case ObjectiveType.DESTROY_ORDER:
				// A failed order or timer objective never passes, even if every target was later
				// killed.
				return failed ? false : Progress >= 1f;
			case ObjectiveType.DESTROY_BEFORE_TIME:
				return failed ? false : Progress >= 1f;
			case ObjectiveType.DONT_KILL_SOME_ENEMIES:
				// Passes while no protected enemy has been killed.
				return param1CurrentValue <= 0;
			default:
				return !failed;
			}	
		}
	}

	public Dictionary<int, List<Entity>> OrderedTargets {
		get {
			return orderedTargets;
		}
		set {
			orderedTargets = value;
		}
	}

	public void OnUnitDeployed (EntityData entityDeployed)
	{
		// Once the count reaches Param1 this branch is skipped. Other types fall through to the
		// checks below. For example, with Param1 = 3 the third deploy fails the objective.
		if (param1CurrentValue < Param1 && Type == ObjectiveType.ZOMBIE_DEPLOYED) {
			param1CurrentValue++;

			if (param1CurrentValue >= Param1) {
				Hashtable notif = new Hashtable ();
				notif.Add ("Objective", this);
				failed = true;
				NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectiveFailed", notif);
			} 
		} else if (timeCurrentValue <= 0 && Type == ObjectiveType.DESTROY_BEFORE_TIME) {
			// Moves the flag from 0 to 1, so only the first deploy registers the timer.
			timeCurrentValue++;
			TimeEventsManager.Instance.RegisterEventCallback (Param1, BombCallback);
		} else if (type == ObjectiveType.DONT_USE_SOME_ZOMBIES && !failed &&
		          Entities.Exists (entity => entity.PrefabName == entityDeployed.EntityRelated.PrefabName)) {
			Hashtable notif = new Hashtable ();
			notif.Add ("Objective", this);
			failed = true;
			NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectiveFailed", notif);
		}
	}

	void BombCallback ()
	{
		// A timer that fires after the game has finished leaves the objective as it is.
		if (!GameManager.Instance.IsFinished) {
			Hashtable notif = new Hashtable ();
			notif.Add ("Objective", this);
			failed = true;
			NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectiveFailed", notif);
		}
	}


	public virtual float Progress {
		get {
			switch (Type) {
			case ObjectiveType.KILL_ALL:
				return (float)param1CurrentValue / (float)targets.Count;
			case ObjectiveType.KILL_TARGETS:
				return (float)param1CurrentValue / (float)targets.Count;
			case ObjectiveType.ZOMBIE_DEPLOYED:
				return (float)param1CurrentValue / (float)param1;
			case ObjectiveType.DESTROY_ORDER:
				return (float)param1CurrentValue / (float)OrderedTargets.Keys.Count;
			case ObjectiveType.KILL_MORE_THAN:
				// Dividing by param1 + 1 means the objective passes only on strictly more than
				// param1 kills. For example, param1 = 5 needs 6 kills to reach 1.0.
				return (float)param1CurrentValue / (float)(param1 + 1);
			case ObjectiveType.DESTROY_BEFORE_TIME:
				return (float)param1CurrentValue / (float)targets.Count;
			case ObjectiveType.DONT_KILL_SOME_ENEMIES:
				// Binary: 1 while no protected enemy has died, 0 afterwards.
				return param1CurrentValue > 0 ? 0 : 1;
			default:
				return failed ? 0 : 1;
			}
		}
	}

	/// <summary>
	/// Resets the counters and failure flag and gives targets a fresh empty list. orderedTargets is
	/// left untouched.
	/// </summary>
	public virtual void clean ()
	{
		targets = new List<Entity> ();
		param1CurrentValue = 0;
		timeCurrentValue = 0;
		failed = false;
	}

	public bool UsesDisplayNameKey (){
		return type == ObjectiveType.KILL_TARGETS;
	}

	public bool UsesParam1 (){
		return type == ObjectiveType.DESTROY_BEFORE_TIME || type == ObjectiveType.KILL_MORE_THAN || type == ObjectiveType.ZOMBIE_DEPLOYED;
	}	

	public bool UsesEntitiesType(){
		return type == ObjectiveType.DONT_USE_SOME_ZOMBIES || type == ObjectiveType.ZOMBIE_COMBINATION || type == ObjectiveType.DONT_KILL_SOME_ENEMIES;
	}

	public bool IsKillingObjective ()
	{
		return type == ObjectiveType.KILL_ALL || type == ObjectiveType.KILL_MORE_THAN || type == ObjectiveType.KILL_TARGETS ||
		type == ObjectiveType.DESTROY_ORDER || type == ObjectiveType.DESTROY_BEFORE_TIME || type == ObjectiveType.DONT_KILL_SOME_ENEMIES;
	}

	public bool IsDeployingObjective ()
	{
		return type == ObjectiveType.ZOMBIE_DEPLOYED || type == ObjectiveType.DESTROY_BEFORE_TIME || type == ObjectiveType.DONT_USE_SOME_ZOMBIES;
	}

	public bool HasKillingTargets (){
		return type == ObjectiveType.KILL_TARGETS;
	}

	public float TryOnEnemyKilled(Entity enemyKilled)
	{
		// The list test is not applied to KILL_MORE_THAN, so every kill counts toward it.
		if (((type == ObjectiveType.KILL_ALL || type == ObjectiveType.KILL_TARGETS || 
			type == ObjectiveType.DESTROY_BEFORE_TIME) && targets.Contains(enemyKilled)) || type == ObjectiveType.KILL_MORE_THAN
			||	(type == ObjectiveType.DONT_KILL_SOME_ENEMIES && entities.Exists(entityPrefab =>entityPrefab.name == enemyKilled.PrefabName))) {
			// The counter is bumped, read through Progress, and restored, so no state changes. For
			// example, KILL_TARGETS with 4 targets and 1 already killed returns 2 / 4 = 0.5.
			param1CurrentValue++;
			float result = Progress;
			param1CurrentValue--;
			return result;
		} else if (Type == ObjectiveType.DESTROY_ORDER && !failed) {
			// previousKilled becomes true as soon as a non-empty group that lacks this enemy has
			// been passed. A kill from a later group then previews 0 (out of order), and a kill
			// from the first non-empty group previews 1.
			bool previousKilled = false;
			List<Entity> currentList;
		
			// Groups are visited in the dictionary's enumeration order.
			foreach (int key in OrderedTargets.Keys) {
				currentList = OrderedTargets[key];
				if (currentList.Count > 0) {				
					if (currentList.Contains (enemyKilled)) {
						if (previousKilled) {
							return 0f;
						} else {
							return 1f;
						}
					} else {
						previousKilled = true;
					}
				}
			}
		}

		return Progress;
	}

	public void OnEnemyKilled (Entity enemyKilled)
	{
		if(((type == ObjectiveType.KILL_ALL || type == ObjectiveType.KILL_TARGETS ||
			type == ObjectiveType.DESTROY_BEFORE_TIME) && targets.Contains (enemyKilled))||type == ObjectiveType.KILL_MORE_THAN){
			param1CurrentValue++;

			// Passed is checked after every counted kill, so the passed notification fires on each
			// kill once the threshold is reached, not just the first.
			if (Passed) {
				Hashtable notif = new Hashtable ();
				notif.Add ("Objective", this);
				NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectivePassed", notif);
			}
		} else if (Type == ObjectiveType.DONT_KILL_SOME_ENEMIES &&  entities.Exists(entityPrefab =>entityPrefab.name == enemyKilled.PrefabName)) {
			// The count is raised as well, so both Progress and Passed drop to their failing
			// values.
			param1CurrentValue++;
			failed = true;
			Hashtable notif = new Hashtable ();
			notif.Add ("Objective", this);
			NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectiveFailed", notif);
		} else if (Type == ObjectiveType.DESTROY_ORDER && !failed) {
			bool previousKilled = false;
			List<Entity> currentList;

			foreach (int key in OrderedTargets.Keys) {
				currentList = OrderedTargets [key];
				if (currentList.Count > 0) {				
					// Only the first non-empty group may lose members. A hit in any later group
					// fails the objective, and the break stops the scan after the group that holds
					// the enemy.
					if (currentList.Contains (enemyKilled)) {
						if (previousKilled) {
							failed = true;
							Hashtable notif = new Hashtable ();
							notif.Add ("Objective", this);
							NotificationCenterCS.DefaultCenter.PostNotification (null, "OnObjectiveFailed", notif);
						} else {
							currentList.Remove (enemyKilled);
							// A group counts toward progress only once it is empty. Clearing the
							// last group makes Passed true and announces it through
							// SetFailed(false).
							if (currentList.Count == 0) {
								param1CurrentValue++;
								if (Passed) { SetFailed (false); }
							}
						}
						break;
					} else {
						previousKilled = true;
					}
				}
			}
		}
	}

	public string getTargetsAsText (out Dictionary<string, int> amountPerEntity)
	{
		string result = string.Empty;

		amountPerEntity = new Dictionary<string, int>();
		// Counts targets by DisplayName, so identical names merge. For example, two "Ghoul"
		// targets and one "Brute" target produce "2 Ghoul, 1 Brute".
		foreach(Entity entity in Targets){
			if(!amountPerEntity.ContainsKey(entity.DisplayName)){
				amountPerEntity.Add(entity.DisplayName, 1);
			}else{
				amountPerEntity[entity.DisplayName]++;
			}
		}

		foreach(string key in amountPerEntity.Keys){
			result += amountPerEntity[key] + " " + key +", ";
		}

		// Drops the trailing ", " left by the last entry.
		result = result.Substring(0, result.Length-2);
		return result;
	}

	public string getOrderedTargetsAsText ()
	{
		Dictionary<string, int> amountPerEntity;
		string result = string.Empty;

		// Counts are kept per group, so a name found in two groups appears twice in the text.
		foreach (int key in OrderedTargets.Keys) {
			List<Entity> currentList = OrderedTargets [key];
			amountPerEntity = new Dictionary<string, int> ();
			currentList.ForEach (entity => {
				if (!amountPerEntity.ContainsKey (entity.DisplayName)) {
					amountPerEntity.Add (entity.DisplayName, 1);
				} else {
					amountPerEntity [entity.DisplayName]++;
				}
			});
		
			foreach (string key2 in amountPerEntity.Keys) {
				result += amountPerEntity [key2] + " " + key2 + ", ";
			}
		}

		result = result.Substring (0, result.Length - 2);
		return result;
	}

	public string getTargetsAsTextFromLevelLayout (LevelLayout levelLayout, out Dictionary<string, int> amountPerEntity){
		string result = string.Empty;

		amountPerEntity = new Dictionary<string, int>();
		foreach(LevelLayout.LineData line in levelLayout.Lines){
			foreach(LevelLayout.CellData cell in line.Cells){
				// Only target cells that have an enemy are counted. Target cells with a null Enemy
				// are skipped.
				if(cell.IsTarget){
					if(cell.Enemy != null && !amountPerEntity.ContainsKey(cell.Enemy.DisplayName)){
						amountPerEntity.Add(cell.Enemy.DisplayName, 1);
					}else if(cell.Enemy != null){
						amountPerEntity[cell.Enemy.DisplayName]++;
					}
				}
			}
		}

		foreach(string key in amountPerEntity.Keys){
			result += amountPerEntity[key] + " " + key +", ";
		}

		result = result.Substring(0, result.Length-2);
		return result;
	}

	public string getOrderedTargetsAsTextFromLevelLayout (LevelLayout levelLayout){
		Dictionary<string, int> amountPerEntity;
		string result = string.Empty;
		// Built locally from the layout, so the objective's own OrderedTargets is neither read nor
		// changed.
		Dictionary<int, List<Entity>> OrderedTargets = new Dictionary<int, List<Entity>> ();
		levelLayout.Lines.ForEach (line => {
			line.Cells.ForEach (currentCell => {
				// A cell with a positive order but no enemy still creates its group, which then
				// adds nothing to the text.
				if(currentCell.KillOrder > 0){
					if (!OrderedTargets.ContainsKey(currentCell.KillOrder)) {
						OrderedTargets.Add(currentCell.KillOrder, new List<Entity>());
					}
					if(currentCell.Enemy != null){
						OrderedTargets[currentCell.KillOrder].Add(currentCell.Enemy);
					}
				}
			});
		});
		
		foreach (int key in OrderedTargets.Keys) {
			List<Entity> entities = OrderedTargets[key];
			amountPerEntity = new Dictionary<string, int>();
			entities.ForEach (entity => {
				if (!amountPerEntity.ContainsKey (entity.DisplayName)) {
					amountPerEntity.Add (entity.DisplayName, 1);
				} else {
					amountPerEntity [entity.DisplayName]++;
				}
			});
			
			foreach (string key2 in amountPerEntity.Keys) {
				result += amountPerEntity [key2] + " " + key2 + ", ";
			}
		}
		
		// When no group holds an enemy, the empty string is returned as it is.
		result = result.Length > 0 ? result.Substring (0, result.Length - 2) : result;
		return result;
	}

    int IComparable.CompareTo(object obj)
    {
        if (obj is Objective)
        {
            Objective otherObj = (Objective)obj;

            // Optional objectives sort before required ones. Within the same optionality,
            // objectives are ordered by ascending ObjectiveType value.
            if (Optional == otherObj.Optional)
            {
                return (int)Type - (int)otherObj.Type;
            }
            else
            {
                return Optional ? -1 : 1;
            }
        }
        else
        {
            // Any non-Objective compares as smaller than this objective.
            return 1;
        }
    }
}
