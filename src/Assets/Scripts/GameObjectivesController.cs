/*
 * Holds the level's objectives and feeds them game events. It loads their targets when enemies are
 * ready, passes on enemy kills and unit deployments, and reports how complete the mandatory
 * objectives are.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectivesController : MonoBehaviour {
	public ProgressIndicatorCounter progressIndicator;
	public List<Objective> objectives = new List<Objective>();
	/// <summary>
	/// Averages Progress over the mandatory objectives only. Example: mandatory objectives at 1 and
	/// 0.5, plus any optional ones, gives 0.75.
	/// </summary>
	public float Progress { get {
			float total = 0, current = 0;
			objectives.ForEach (obj => {
				if(!obj.Optional) {
					current += obj.Progress;
					total++;
				}
			});
			return current / total;
		} }
	// Use this for initialization
	void Start () {		
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnEnemyKilled");
		NotificationCenterCS.DefaultCenter.AddObserver (this, "OnUnitDeployed");
	}

	/**
	* Método que se encarga de cargar los enemigos necesarios para completar la mision.
	*/
	public void OnEnemiesLoaded(List<Entity> targets = null, Dictionary<int, List<Entity> > orderedTargets = null) {
		// Each objective type gets its targets in its own way. KILL_ALL scans the scene.
		// KILL_TARGETS and DESTROY_BEFORE_TIME copy the given list. DESTROY_ORDER takes the given
		// dictionary itself. ZOMBIE_COMBINATION is decided right here.
		for (int i = 0; i < objectives.Count; i++) { 
			Objective objective = objectives [i];
			switch (objective.Type) {
			case ObjectiveType.KILL_ALL:
				fillEnemies (objective);
				break;
			case ObjectiveType.KILL_TARGETS:
				objective.Targets.Clear ();
				objective.Targets.AddRange (targets);
				break;
			case ObjectiveType.ZOMBIE_DEPLOYED:
				break;
			case ObjectiveType.DESTROY_ORDER:
				objective.OrderedTargets.Clear ();
				objective.OrderedTargets = orderedTargets;
				break;
			case ObjectiveType.DESTROY_BEFORE_TIME:
				objective.Targets.Clear ();
				objective.Targets.AddRange (targets);
				break;
			case ObjectiveType.ZOMBIE_COMBINATION:
				List<SlotDeploy> slots = GameObject.FindObjectOfType<SlotsDeployController>().Slots;
				bool combinationSuccess = true;
				// The combination succeeds only when each required zombie's data is in at least
				// one deploy slot. Otherwise the objective is marked failed at once.
				objective.Entities.ForEach ( delegate(Entity zombieEntity) {
					combinationSuccess &= slots.Exists ( delegate(SlotDeploy slotDeploy) {
						return slotDeploy.ZombieEntity == zombieEntity.EntityDataRelated;
					});
				});
				objective.SetFailed (!combinationSuccess);
				break;
			}
		}
	}

	private void fillEnemies (Objective objective)
	{
		objective.Targets.Clear ();
		List<Entity> entities = new List<Entity> (GameObject.FindObjectsOfType<Entity> ());
		foreach (Entity entity in entities) {
			// Only living, targetable enemies count toward a kill-all objective.
			if (entity.isAlive () && entity.IsEnemy && entity.IsTargetable) {
				objective.Targets.Add (entity);
			}
		}
	}
		
	public void OnEnemyKilled (NotificationCenterCS.Notification notification) {
		Entity enemyKilled = (Entity)notification.sender;
		objectives.ForEach (obj => {
			if(obj.IsKillingObjective() && enemyKilled != null) {
				TargetIndicator target = enemyKilled.GetComponentInChildren<TargetIndicator>();
			    if(target != null) {
					target.Stop ();
				}
				obj.OnEnemyKilled (enemyKilled);
				// The remaining-enemies display follows the mandatory objectives only, shown as 1
				// minus progress.
				if (!obj.Optional) {
					LevelLoading.Instance.UpdateEnemiesRemaining (1 - obj.Progress);
				}
			}
		});
	}

	public void OnUnitDeployed (NotificationCenterCS.Notification notification) {
		EntityData zombieEntity = (EntityData)notification.data ["EntityData"];
		objectives.ForEach (obj => {
			if(obj.IsDeployingObjective()) {
				obj.OnUnitDeployed (zombieEntity);
			}
		});
	}

	/// <summary>
	/// Returns false when any mandatory objective scores below 1 for this kill, as reported by
	/// TryOnEnemyKilled. It returns true only when at least one mandatory objective exists and each
	/// one would be complete.
	/// </summary>
	public bool IsLastEnemy (Entity entity) {
		foreach (var obj in objectives) {
			if(obj != null && !obj.Optional && obj.TryOnEnemyKilled (entity) < 1f) {
				return false; }}
		return objectives.Exists (obj => obj != null && !obj.Optional);
	}
}
